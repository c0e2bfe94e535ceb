/*
 * Banner block: it can only be placed against a side face of a non-transparent block, and a toggle
 * click opens the banner text UI after the base toggle handling.
 */
using UnityEngine;
using TelsaVel;

namespace TelsaVel
{
    public class VoxelBannerEvents : VoxelToggleEvents
    {
        public override bool CanPlace(VoxelInfo voxelInfo)
        {
            // The clicked block must be non-transparent and adjacentIndex must be its back,
            // forward, left or right neighbour; clicks on top or bottom faces return false.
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
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            // The base may swap the block through ToggleBlockIndex before the UI opens with this
            // same voxelInfo.
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle)
            {
                Global.uiController.ShowBannerText(voxelInfo);
            }
        }
    }
}
