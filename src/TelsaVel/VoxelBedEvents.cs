/*
 * Bed block: a toggle click makes the player lie at the bed's position, facing an angle derived
 * from the voxel's stored direction.
 */
using UnityEngine;
using TelsaVel;

namespace TelsaVel
{
    public class VoxelBedEvents : VoxelToggleEvents
    {
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle)
            {
                // dir is read after the base call, which keeps the direction if it swaps the
                // block.
                Global.playerController.ChangeCondition(PlayerController.Condition.Lie, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), DirectionToVector3(voxelInfo.GetVoxel().dir));
            }
        }

        /// <summary>
        /// Maps a rotation to Euler angles with x always 270: y is 270 for North, 0 for West, 180
        /// for East, and 90 for South or any other value.
        /// </summary>
        private Vector3 DirectionToVector3(ushort dir)
        {
            if (dir == (ushort)MeshRotation.North)
            {
                
                return new Vector3(270, 270, 0);
            }
            else if (dir == (ushort)MeshRotation.West)
            {
                return new Vector3(270, 0, 0);
            }
            else if (dir == (ushort)MeshRotation.East)
            {
                return new Vector3(270, 180, 0);
            }
            else
            {
                return new Vector3(270, 90, 0);
            }
        }
    }
}
