/*
 * Fence placement is allowed on a clicked plant or on the clicked block's top face; everything
 * else is default behaviour.
 */
using UnityEngine;
using TelsaVel;

namespace TelsaVel
{
    public class VoxelFenceEvents : DefaultVoxelEvents
    {
        public override bool CanPlace(VoxelInfo voxelInfo)
        {
            if (voxelInfo.GetVoxelType().VPlant || voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.up)))
            {
                return true;
            }
            return false;
        }
    }
}
