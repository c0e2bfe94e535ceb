/*
 * Adds a toggle click that swaps this block for ToggleBlockIndex while keeping its direction; add
 * and delete still run the default handling.
 */
using UnityEngine;

namespace TelsaVel
{
    public class VoxelToggleEvents : DefaultVoxelEvents
    {
        /// <summary>
        /// 0 disables the swap.
        /// </summary>
        public int ToggleBlockIndex = 0;

        public bool m_ToggleOn;

        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle && ToggleBlockIndex != 0)
            {
                Voxel.ChangeBlock(voxelInfo, (ushort)ToggleBlockIndex, voxelInfo.GetVoxel().dir);
            }
        }
    }
}
