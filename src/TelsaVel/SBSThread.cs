/*
 * Builds a chunk's render and collider geometry on a thread-pool thread. Before Start the caller
 * must fill SideLength, Faces (at least one index list per sub-mesh) and the cube template fields,
 * because Build reads them without checks. Build walks every voxel and hands each block's
 * triangles to AddTriangles, which appends to the shared lists, so each index points into the
 * vertices gathered so far across blocks. Run raises OnWorkComplete even after Build throws, so a
 * listener gets partial lists rather than none, and its handlers run on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// Builds a chunk's mesh and collider lists off the main thread, then raises OnWorkComplete
    /// (on the worker thread).
    /// </summary>
    public class SBSThread
    {
        public delegate void WorkCompleteHandler(SBSThread worker);
        /// <summary>
        /// Raised once per Start from the pool thread, after Build has ended or failed.
        /// </summary>
        public event WorkCompleteHandler OnWorkComplete;

        public int SideLength;
        public List<List<int>> Faces;
        public Vector3[] m_CubeVertices;
        /// <summary>
        /// Six indices, two triangles, per cube face in order; Build reads face f at offset f*6.
        /// </summary>
        public int[] m_CubeTriangles;
        public int m_CubeVertexCount;

        public List<Vector3> Vertices = new List<Vector3>();
        public List<Vector2> UVs = new List<Vector2>();
        public int FaceCount;
        public List<Vector3> SolidColliderVertices = new List<Vector3>();
        public List<int> SolidColliderFaces = new List<int>();
        public int SolidFaceCount;
        public List<Vector3> NoCollideVertices = new List<Vector3>();
        public List<int> NoCollideFaces = new List<int>();
        public int NoCollideFaceCount;

        private Chunk m_Chunk;
        /// <summary>
        /// A vertex gets its corner from the order in which it was first used within one
        /// AddTriangles call, cycling every four, so a quad's four corners get one each.
        /// </summary>
        private static readonly Vector2[] s_UVPattern = { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };

        public SBSThread(Chunk chunk)
        {
            m_Chunk = chunk;
        }

        public void Start()
        {
            ThreadPool.QueueUserWorkItem(Run);
        }

        void Run(object state)
        {
            try
            {
                Build();
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the completion call below still runs.
                Debug.LogError("Error: " + ex);
            }
            if (OnWorkComplete != null)
            {
                OnWorkComplete(this);
            }
        }

        /// <summary>
        /// Cube blocks keep only the faces whose neighbour is not solid; blocks with their own
        /// mesh add all of it, turned by the voxel's dir. FaceCount counts triangles.
        /// </summary>
        void Build()
        {
            // One side per template face, worked out once per build rather than per voxel; a
            // 36-index cube gives 6 faces.
            Direction[] cubeDirs = new Direction[m_CubeTriangles.Length / 6];
            for (int f = 0; f < cubeDirs.Length; f++)
            {
                cubeDirs[f] = CubeFaceDirection(f);
            }

            for (int x = 0; x < SideLength; x++)
            {
                for (int y = 0; y < SideLength; y++)
                {
                    for (int z = 0; z < SideLength; z++)
                    {
                        Index index = new Index(x, y, z);
                        CustomVoxelData voxel = m_Chunk.GetVoxel(index);
                        // Data 0 is air and adds nothing.
                        if (voxel.data == 0)
                        {
                            continue;
                        }
                        Voxel type = Engine.GetVoxelType(voxel.data);
                        if (type == null)
                        {
                            continue;
                        }
                        // Clamped into Faces' range: with 3 lists, index 5 goes to list 2 and -1
                        // to list 0.
                        int submesh = Math.Max(0, Math.Min(type.VSubmeshIndex, Faces.Count - 1));
                        Vector3 offset = new Vector3(x, y, z);

                        if (type.VMesh == null)
                        {
                            for (int f = 0; f < cubeDirs.Length; f++)
                            {
                                ushort adjData = m_Chunk.GetVoxel(m_Chunk.GetAdjacentIndex(index, cubeDirs[f])).data;
                                Voxel adjType = adjData == 0 ? null : Engine.GetVoxelType(adjData);
                                // Only a solid neighbour hides a face. Air, ids without a type and
                                // semi-transparent or transparent neighbours leave it drawn, so
                                // two touching transparent blocks both draw their shared side.
                                if (adjType != null && adjType.VTransparency == Transparency.solid)
                                {
                                    continue;
                                }
                                // Cube faces are never turned, so the voxel's dir does not affect
                                // them.
                                AddTriangles(m_CubeVertices, m_CubeTriangles, f * 6, 6, offset, Quaternion.identity, type.VPassable, submesh);
                            }
                        }
                        else
                        {
                            int[] triangles = type.VMesh.triangles;
                            // dir is read as a MeshRotation, and GetRotatioAngle gives the Euler
                            // angles for it.
                            Quaternion rotation = Quaternion.Euler(Engine.GetRotatioAngle((MeshRotation)voxel.dir));
                            // A mesh block adds all its triangles, with no neighbour culling.
                            AddTriangles(type.VMesh.vertices, triangles, 0, triangles.Length, offset, rotation, type.VPassable, submesh);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds triangles[start..start+count) with their vertices (each used vertex once) to the
        /// render lists and to the solid or pass-through collider lists.
        /// </summary>
        void AddTriangles(Vector3[] vertices, int[] triangles, int start, int count, Vector3 offset, Quaternion rotation, bool passable, int submesh)
        {
            // A passable block's geometry goes to the no-collide lists and any other to the solid
            // ones; the render lists get it either way.
            List<Vector3> colliderVertices = passable ? NoCollideVertices : SolidColliderVertices;
            List<int> colliderFaces = passable ? NoCollideFaces : SolidColliderFaces;
            // List sizes taken before adding, so new indices point at the vertices this call
            // appends.
            int first = Vertices.Count;
            int colliderFirst = colliderVertices.Count;
            // Maps a source vertex index to its place among this call's new vertices, so a vertex
            // shared by two triangles is added once: indices 0,1,2,0,2,3 add 4 vertices, with UVs
            // (0,0), (0,1), (1,1), (1,0), and 6 indices.
            Dictionary<int, int> map = new Dictionary<int, int>();

            for (int i = start; i < start + count; i++)
            {
                int local;
                if (!map.TryGetValue(triangles[i], out local))
                {
                    local = map.Count;
                    map[triangles[i]] = local;
                    // Turned about the mesh origin first, then moved to the voxel's cell.
                    Vector3 vertex = offset + rotation * vertices[triangles[i]];
                    Vertices.Add(vertex);
                    colliderVertices.Add(vertex);
                    UVs.Add(s_UVPattern[local % 4]);
                }
                Faces[submesh].Add(first + local);
                colliderFaces.Add(colliderFirst + local);
            }

            // Six indices add two triangles.
            FaceCount += count / 3;
            if (passable)
            {
                NoCollideFaceCount += count / 3;
            }
            else
            {
                SolidFaceCount += count / 3;
            }
        }

        /// <summary>
        /// The side a cube face looks to: the axis on which all its vertices share the value +-0.5.
        /// </summary>
        Direction CubeFaceDirection(int face)
        {
            // Tries x, y, then z: the first vertex must be off centre on that axis (more than
            // 0.01) and all six must match it within 0.01. For example, six vertices all at y=0.5
            // give up.
            for (int axis = 0; axis < 3; axis++)
            {
                float value = Axis(m_CubeVertices[m_CubeTriangles[face * 6]], axis);
                bool flat = Math.Abs(value) > 0.01f;
                for (int i = 1; i < 6 && flat; i++)
                {
                    flat = Math.Abs(Axis(m_CubeVertices[m_CubeTriangles[face * 6 + i]], axis) - value) < 0.01f;
                }
                if (flat)
                {
                    if (axis == 0)
                    {
                        return value > 0 ? Direction.right : Direction.left;
                    }
                    return axis == 1 ? (value > 0 ? Direction.up : Direction.down) : (value > 0 ? Direction.forward : Direction.back);
                }
            }
            // A face flat on no axis falls back to up.
            return Direction.up;
        }

        static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }
    }
}
