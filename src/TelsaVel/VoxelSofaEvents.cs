/*
 * Sofa block: a toggle click seats the player at the voxel, facing an angle set from the voxel's
 * direction.
 */
using TelsaVel;
using UnityEngine;

namespace TelsaVel
{
    public class VoxelSofaEvents : VoxelToggleEvents
    {
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle)
            {
                // This runs after the base, so any toggle swap has already happened, with the same
                // dir kept.
                Global.playerController.ChangeCondition(PlayerController.Condition.Sit, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), DirectionToVector3(voxelInfo.GetVoxel().dir));
            }
        }

        /// <summary>
        /// Y angle is 180 for North, 270 for West, 90 for East, and 0 for South or any other value;
        /// x and z stay 0.
        /// </summary>
        private Vector3 DirectionToVector3(ushort dir)
        {
            if (dir == (ushort)MeshRotation.North)
            {
                return new Vector3(0, 180, 0);
            }
            else if (dir == (ushort)MeshRotation.West)
            {
                return new Vector3(0, 270, 0);
            }
            else if (dir == (ushort)MeshRotation.East)
            {
                return new Vector3(0, 90, 0);
            }
            else
            {
                return new Vector3(0, 0, 0);
            }
        }
    }
}
