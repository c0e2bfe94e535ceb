using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// A cube of SideLength^3 voxels (data and dir per voxel). Indexes outside the cube reach
    /// into the neighbouring loaded chunk.
    /// </summary>
    public class Chunk : MonoBehaviour
    {
        public Index ChunkIndex;
        public int SideLength = 16;
        public GameObject ChunkCollider;

        private ushort[] m_Data;
        private ushort[] m_Dir;
        private Dictionary<int, GameObject> m_SpawnedObjects = new Dictionary<int, GameObject>();
        private bool m_RebuildPending;

        private void Awake()
        {
            m_Data = new ushort[SideLength * SideLength * SideLength];
            m_Dir = new ushort[m_Data.Length];
        }

        /// <summary>
        /// Called from mesh worker threads too: reads only the arrays and Engine.GetChunk.
        /// </summary>
        public CustomVoxelData GetVoxel(Index index)
        {
            if (IsInside(index))
            {
                int i = FlatIndex(index);
                return new CustomVoxelData(m_Data[i], m_Dir[i]);
            }
            Index local;
            Chunk chunk = LocateVoxel(index, out local);
            if (chunk is null)
            {
                return new CustomVoxelData(0, 0);
            }
            return chunk.GetVoxel(local);
        }

        public void SetVoxel(Index index, ushort data, ushort dir)
        {
            Index local;
            Chunk chunk = LocateVoxel(index, out local);
            if (chunk is null)
            {
                return;
            }
            int i = chunk.FlatIndex(local);
            chunk.m_Data[i] = data;
            chunk.m_Dir[i] = dir;
        }

        /// <summary>
        /// With updateMesh the holding chunk is rebuilt, and so is each neighbour whose border
        /// touches the voxel.
        /// </summary>
        public void SetVoxel(Index index, ushort data, ushort dir, bool updateMesh)
        {
            Index local;
            Chunk chunk = LocateVoxel(index, out local);
            if (chunk is null)
            {
                return;
            }
            chunk.SetVoxel(local, data, dir);
            if (!updateMesh)
            {
                return;
            }
            chunk.RebuildMesh();
            int last = SideLength - 1;
            chunk.RebuildNeighbour(local.x == 0 ? -1 : local.x == last ? 1 : 0, 0, 0);
            chunk.RebuildNeighbour(0, local.y == 0 ? -1 : local.y == last ? 1 : 0, 0);
            chunk.RebuildNeighbour(0, 0, local.z == 0 ? -1 : local.z == last ? 1 : 0);
        }

        private void RebuildNeighbour(int dx, int dy, int dz)
        {
            if (dx == 0 && dy == 0 && dz == 0)
            {
                return;
            }
            Chunk neighbour = Engine.GetChunk(new Index(ChunkIndex.x + dx, ChunkIndex.y + dy, ChunkIndex.z + dz));
            if (neighbour != null)
            {
                neighbour.RebuildMesh();
            }
        }

        public Index GetAdjacentIndex(Index index, Direction direction)
        {
            switch (direction)
            {
                case Direction.up: return new Index(index.x, index.y + 1, index.z);
                case Direction.down: return new Index(index.x, index.y - 1, index.z);
                case Direction.right: return new Index(index.x + 1, index.y, index.z);
                case Direction.left: return new Index(index.x - 1, index.y, index.z);
                case Direction.forward: return new Index(index.x, index.y, index.z + 1);
                default: return new Index(index.x, index.y, index.z - 1);
            }
        }

        public Vector3 VoxelIndexToPosition(Index index)
        {
            return transform.position + new Vector3(index.x, index.y, index.z);
        }

        public VoxelInfo GetVoxelInfo(Index index)
        {
            return new VoxelInfo(index, this);
        }

        /// <summary>
        /// Registers the object spawned for a voxel; a later one for the same voxel replaces it.
        /// </summary>
        public void SetSpawnedObject(AdditionalInformation info)
        {
            Index local;
            Chunk chunk = LocateVoxel(info.index, out local);
            if (chunk != null)
            {
                chunk.m_SpawnedObjects[chunk.FlatIndex(local)] = info.spawnedObj;
            }
        }

        public GameObject GetSpawnedObject(Index index)
        {
            Index local;
            Chunk chunk = LocateVoxel(index, out local);
            GameObject obj;
            if (chunk != null && chunk.m_SpawnedObjects.TryGetValue(chunk.FlatIndex(local), out obj))
            {
                return obj;
            }
            return null;
        }

        /// <summary>
        /// The chunk holding `index` (relative to this chunk) and the index inside it; null when
        /// that chunk is not loaded.
        /// </summary>
        public Chunk LocateVoxel(Index index, out Index localIndex)
        {
            localIndex = index;
            if (IsInside(index))
            {
                return this;
            }
            int dx = FloorDiv(index.x), dy = FloorDiv(index.y), dz = FloorDiv(index.z);
            localIndex = new Index(index.x - dx * SideLength, index.y - dy * SideLength, index.z - dz * SideLength);
            return Engine.GetChunk(new Index(ChunkIndex.x + dx, ChunkIndex.y + dy, ChunkIndex.z + dz));
        }

        /// <summary>
        /// Starts a build only while the mesh creator is idle (disabled); otherwise the request
        /// waits for Update, so two builds never share the creator's face lists.
        /// </summary>
        public void RebuildMesh()
        {
            ChunkMeshCreator creator = GetComponent<ChunkMeshCreator>();
            if (creator == null)
            {
                return;
            }
            if (creator.enabled)
            {
                m_RebuildPending = true;
                return;
            }
            m_RebuildPending = false;
            creator.RebuildMesh();
        }

        /// <summary>
        /// True while a mesh build runs or waits to run.
        /// </summary>
        internal bool IsBuilding
        {
            get { return m_RebuildPending || GetComponent<ChunkMeshCreator>().enabled; }
        }

        private void Update()
        {
            if (m_RebuildPending)
            {
                RebuildMesh();
            }
        }

        /// <summary>
        /// Run-length text of raw chars: (count, data, dir) per run.
        /// </summary>
        internal string CompressData()
        {
            StringBuilder builder = new StringBuilder();
            int i = 0;
            while (i < m_Data.Length)
            {
                int start = i;
                while (i < m_Data.Length && i - start < ushort.MaxValue && m_Data[i] == m_Data[start] && m_Dir[i] == m_Dir[start])
                {
                    i++;
                }
                builder.Append((char)(i - start)).Append((char)m_Data[start]).Append((char)m_Dir[start]);
            }
            return builder.ToString();
        }

        internal void DecompressData(string text)
        {
            int v = 0;
            for (int i = 0; i + 2 < text.Length; i += 3)
            {
                for (int n = 0; n < text[i] && v < m_Data.Length; n++, v++)
                {
                    m_Data[v] = text[i + 1];
                    m_Dir[v] = text[i + 2];
                }
            }
        }

        private bool IsInside(Index index)
        {
            return index.x >= 0 && index.x < SideLength && index.y >= 0 && index.y < SideLength && index.z >= 0 && index.z < SideLength;
        }

        private int FlatIndex(Index index)
        {
            return index.x + SideLength * (index.y + SideLength * index.z);
        }

        private int FloorDiv(int value)
        {
            return value >= 0 ? value / SideLength : (value + 1) / SideLength - 1;
        }
    }
}
