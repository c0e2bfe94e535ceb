using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// A voxel (and the one in front of the clicked face) together with the chunk holding it.
    /// </summary>
    public class VoxelInfo
    {
        public Index index;
        public Index adjacentIndex;
        public Chunk chunk;
        public bool bPlaySound;

        public VoxelInfo(Index index, Chunk chunk)
        {
            this.index = index;
            this.chunk = chunk;
            Relocate();
        }

        public VoxelInfo(Index index, Index adjacentIndex, Chunk chunk)
        {
            this.index = index;
            this.adjacentIndex = adjacentIndex;
            this.chunk = chunk;
            Relocate();
        }

        /// <summary>
        /// Moves an index outside the chunk into the loaded chunk that holds it; adjacentIndex
        /// shifts by the same offset. Kept as given when no chunk holds it.
        /// </summary>
        void Relocate()
        {
            if (chunk == null || index == null)
            {
                return;
            }
            int side = chunk.SideLength;
            if (index.x >= 0 && index.x < side && index.y >= 0 && index.y < side && index.z >= 0 && index.z < side)
            {
                return;
            }

            Index local;
            Chunk holder = chunk.LocateVoxel(index, out local);
            if (holder == null)
            {
                return;
            }
            if (adjacentIndex != null)
            {
                adjacentIndex = new Index(adjacentIndex.x + local.x - index.x, adjacentIndex.y + local.y - index.y, adjacentIndex.z + local.z - index.z);
            }
            index = local;
            chunk = holder;
        }

        public CustomVoxelData GetVoxel()
        {
            return chunk.GetVoxel(index);
        }

        public Voxel GetVoxelType()
        {
            return Engine.GetVoxelType(GetVoxel().data);
        }

        public Voxel GetAdjacentVoxelType()
        {
            return Engine.GetVoxelType(chunk.GetVoxel(adjacentIndex).data);
        }

        public void SetVoxel(ushort data, ushort dir, bool updateMesh)
        {
            chunk.SetVoxel(index, data, dir, updateMesh);
        }
    }
}
