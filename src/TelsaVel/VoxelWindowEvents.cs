/*
 * Window blocks can be placed only on a plant voxel or into the cell directly above the targeted
 * voxel.
 */
using UnityEngine;

namespace TelsaVel{
	public class VoxelWindowEvents : DefaultVoxelEvents{
		public override bool CanPlace (VoxelInfo voxelInfo)
		{
			if(voxelInfo.GetVoxelType().VPlant || voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex( voxelInfo.index, Direction.up )))
				return true;

			return false;
		}
	}
}
