// Stand-in for the Unity engine: meshes, renderers, materials and other visual components
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int vertexCount => m_Vertices.Length;

        /// <summary>All sub-meshes' triangles one after the other; setting makes a single sub-mesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] t in m_SubMeshes)
                {
                    all.AddRange(t);
                }
                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetTriangles(value, 0);
            }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count > Math.Max(value, 0))
                {
                    m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                }
                while (m_SubMeshes.Count < value)
                {
                    m_SubMeshes.Add(new int[0]);
                }
            }
        }

        public void SetTriangles(int[] tris, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            tris = tris ?? new int[0];
            foreach (int i in tris)
            {
                if (i < 0 || i >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
            }
            m_SubMeshes[submesh] = (int[])tris.Clone();
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Uv = new Vector2[0];
            for (int i = 0; i < m_SubMeshes.Count; i++)
            {
                m_SubMeshes[i] = new int[0];
            }
        }

        /// <summary>Nothing is drawn, so normals are not kept.</summary>
        public void RecalculateNormals()
        {
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name + " Instance";
            m.m_Vertices = (Vector3[])m_Vertices.Clone();
            m.m_Uv = (Vector2[])m_Uv.Clone();
            m.m_SubMeshes = new List<int[]>(m_SubMeshes);
            return m;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        [NonSerialized]
        private Mesh m_Mesh;

        /// <summary>The filter's own mesh: made on first read from sharedMesh (copied) or empty.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || !ReferenceEquals(m_Mesh, sharedMesh))
                {
                    m_Mesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
                    sharedMesh = m_Mesh;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                sharedMesh = value;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];

        /// <summary>The first material.</summary>
        public Material material
        {
            // Reading returns materials[0] itself, unlike Unity, where reading Renderer.material
            // instantiates a copy of the first material for this renderer and returns that copy.
            get { return materials != null && materials.Length > 0 ? materials[0] : null; }
            set
            {
                Material[] m = materials != null && materials.Length > 0 ? (Material[])materials.Clone() : new Material[1];
                m[0] = value;
                materials = m;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        /// <summary>
        /// Takes no shader, unlike Unity's Material, whose constructors need a Shader or a Material
        /// to copy.
        /// </summary>
        public Material()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
