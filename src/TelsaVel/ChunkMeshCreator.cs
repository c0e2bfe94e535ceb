/*
 * Builds a chunk's render mesh and colliders by handing cube geometry to an SBSThread worker, then
 * applying what it produces during Update. RebuildMesh enables the component, prepares the shared
 * SBS buffer and the per-material face lists, destroys old collider children, and starts the
 * worker. When the worker raises OnWorkComplete, its lists are copied into that buffer. Update
 * polls the buffer each frame, builds the meshes once faces appear, releases every list, and
 * disables itself until the next rebuild.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TelsaVel
{
    public class ChunkMeshCreator : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Holds the extra collider objects spawned by UpdateMesh, so the next RebuildMesh can
        /// destroy them.
        /// </summary>
        public List<GameObject> m_Childs = new List<GameObject>();
        private SBS updateChunks;
        Chunk chunk;
        int SideLength;
        GameObject noCollideCollider;
        public Mesh Cube;
        /// <summary>
        /// Holds one triangle index list per renderer material, and list i becomes submesh i in
        /// UpdateMesh.
        /// </summary>
        public List<List<int>> Faces;
        private bool initialized;
        #endregion

        #region Initialization Functions

        public void Initialize()
        {

            chunk = GetComponent<Chunk>();
            SideLength = (int)chunk.SideLength;

            initialized = true;
        }

        #endregion

        #region Core Functions

        public void RebuildMesh()
        {
            // Re-enabling lets Update poll for the result, because Update disables the component
            // again after applying it.
            this.enabled = true;
            if (updateChunks == null)
            {
                updateChunks = new SBS();
            }
            // Faces is nulled in Update after each apply, so it is rebuilt here with one list per
            // material, for example two lists for two materials.
            if (Faces == null)
            {
                Faces = new List<List<int>>();
                for (int i = 0; i < GetComponent<Renderer>().materials.Length; i++)
                {
                    Faces.Add(new List<int>());
                }
            }

            if (!initialized)
                Initialize();

            // Clears the previous build's children before the worker starts, so colliders from the
            // last build do not pile up.
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
            for (int i = 0; i < m_Childs.Count; i++)
            {
                Destroy(m_Childs[i]);
            }
            m_Childs.Clear();
            SBSThread worker = new SBSThread(chunk);
            worker.SideLength = this.SideLength;
            worker.Faces = Faces;
            worker.m_CubeVertices = Cube.vertices;
            worker.m_CubeTriangles = Cube.triangles;
            worker.m_CubeVertexCount = Cube.vertexCount;
            // The handler is attached before Start, so a worker that finishes quickly still
            // reaches OnWorkerCompleted.
            lock (worker)
            {
                worker.OnWorkComplete +=
                    new SBSThread.WorkCompleteHandler(OnWorkerCompleted);
                worker.Start();
            }

        }
        void Update()
        {
            if (updateChunks == null) { return; }
            if (updateChunks.Faces == null) { return; }
            // Faces stays null or empty until OnWorkerCompleted copies in the worker's lists, so
            // Update does nothing while the build runs.
            if (updateChunks.Faces.Count > 0)
            {
                lock (updateChunks)
                {

                    UpdateMesh(GetComponent<MeshFilter>().mesh, updateChunks);

                    foreach (List<int> face in updateChunks.Faces)
                    {
                        face.Clear();
                    }
                    updateChunks.Faces.Clear();
                    updateChunks.Faces = null;
                    updateChunks.NoCollideFaces = null;
                    updateChunks.NoCollideVertices = null;
                    updateChunks.SolidColliderVertices = null;
                    updateChunks.Vertices = null;
                    updateChunks.UVs = null;
                    updateChunks.SolidColliderFaces = null;
                    updateChunks = null;
                    foreach (List<int> face in Faces) { face.Clear(); }
                    Faces.Clear();
                    Faces = null;
                    updateChunks = null;

                    // Stops the per-frame polling until RebuildMesh enables the component again.
                    this.enabled = false;
                }
            }
        }
        void UpdateMesh(Mesh mesh, SBS m_Data)
        {
            mesh.Clear();
            mesh.vertices = m_Data.Vertices.ToArray();
            // The submesh count follows the material count, while the loop below runs over the
            // worker's face lists.
            mesh.subMeshCount = GetComponent<Renderer>().materials.Length;
            for (int i = 0; i < m_Data.Faces.Count; i++)
            {
                mesh.SetTriangles(m_Data.Faces[i].ToArray(), i);
            }
            mesh.uv = m_Data.UVs.ToArray();

            mesh.RecalculateNormals();

            if (Engine.GenerateColliders)
            {
                Mesh tmpMesh = new Mesh();

                tmpMesh.vertices = m_Data.SolidColliderVertices.ToArray();
                tmpMesh.triangles = m_Data.SolidColliderFaces.ToArray();
                tmpMesh.RecalculateNormals();

                // Clearing sharedMesh before assigning the new mesh makes the MeshCollider pick up
                // the rebuilt geometry.
                GetComponent<MeshCollider>().sharedMesh = null;
                GetComponent<MeshCollider>().sharedMesh = tmpMesh;

                tmpMesh = null;

                // No-collide geometry gets its own collider object, made from the chunk's
                // ChunkCollider prefab and linked back through ChunkExtension.m_Parent. It is
                // tracked in m_Childs so the next rebuild destroys it.
                if (m_Data.NoCollideVertices.Count > 0)
                {
                    Mesh otherMesh = new Mesh();

                    otherMesh.vertices = m_Data.NoCollideVertices.ToArray();
                    otherMesh.triangles = m_Data.NoCollideFaces.ToArray();
                    otherMesh.RecalculateNormals();

                    noCollideCollider = Instantiate(chunk.ChunkCollider, transform.position, transform.rotation);
                    noCollideCollider.GetComponent<ChunkExtension>().m_Parent = transform;
                    m_Childs.Add(noCollideCollider.gameObject);
                    noCollideCollider.GetComponent<MeshCollider>().sharedMesh = otherMesh;
                    otherMesh = null;
                }
                else
                {
                    if (noCollideCollider != null)
                    {
                        Destroy(noCollideCollider);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the worker's output lists and counts into updateChunks. Assigning Faces is what
        /// lets Update see that work is done, and any exception here is logged rather than thrown.
        /// </summary>
        void OnWorkerCompleted(SBSThread worker)
        {
            try
            {
                updateChunks.Vertices = worker.Vertices;
                updateChunks.Faces = worker.Faces;
                updateChunks.UVs = worker.UVs;
                updateChunks.FaceCount = worker.FaceCount;
                updateChunks.SolidColliderVertices = worker.SolidColliderVertices;
                updateChunks.SolidColliderFaces = worker.SolidColliderFaces;
                updateChunks.SolidFaceCount = worker.SolidFaceCount;
                updateChunks.NoCollideVertices = worker.NoCollideVertices;
                updateChunks.NoCollideFaces = worker.NoCollideFaces;
                updateChunks.NoCollideFaceCount = worker.NoCollideFaceCount;
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        #endregion
    }
}
