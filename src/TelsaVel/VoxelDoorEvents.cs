/*
 * Door placement is allowed on a clicked plant or on the clicked block's top face; toggling comes
 * from VoxelToggleEvents.
 */
using UnityEngine;
using TelsaVel;

namespace TelsaVel
{
    public class VoxelDoorEvents : VoxelToggleEvents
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
