/*
 * Ladder block: it can only be placed against a side face of a non-transparent block, the same
 * rule as banners; everything else is default behaviour.
 */
namespace TelsaVel
{
    public class VoxelLadderEvents : DefaultVoxelEvents
    {
        public override bool CanPlace(VoxelInfo voxelInfo)
        {
            // A transparent clicked block, or a top or bottom face, falls through to false.
            if (voxelInfo.GetVoxelType().VTransparency != Transparency.transparent)
            {
                if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.back)))
                {
                    return true;
                }
                else if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.forward)))
                {
                    return true;
                }
                else if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.left)))
                {
                    return true;
                }
                else if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.right)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
