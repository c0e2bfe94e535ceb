/*
 * Dynamite block: a toggle click, after the base toggle handling, spawns SpawnableItem as a
 * Dynamite object at the voxel and clears the voxel. Placement only plays the sound, and a simple
 * set spawns nothing.
 */
using UnityEngine;
using TelsaVel;

namespace TelsaVel
{
    public class VoxelDynamiteEvents : VoxelToggleEvents
    {
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle)
            {
                Detonate(voxelInfo, false);
            }
        }

        /// <summary>
        /// Replaces the base placement, so no item is spawned and no water update is queued.
        /// </summary>
        public override void OnBlockPlace(VoxelInfo voxelInfo)
        {
            if (voxelInfo.bPlaySound == true)
            {
                Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
            }
        }

        /// <summary>
        /// The Dynamite component receives this VoxelInfo. With instantly true its explosionTime
        /// becomes one fixed step, otherwise the prefab value stays. The voxel is cleared even when
        /// SpawnableItem is null.
        /// </summary>
        public void Detonate(VoxelInfo voxelInfo, bool instantly)
        {
            if (SpawnableItem != null)
            {
                GameObject dynamite = Instantiate(SpawnableItem, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.Euler(DirectionToVector3(voxelInfo.GetVoxel().dir)));
                dynamite.GetComponent<Dynamite>().voxelInfo = voxelInfo;
                if (instantly)
                {
                    dynamite.GetComponent<Dynamite>().explosionTime = Time.fixedDeltaTime;
                }
            }

            voxelInfo.SetVoxel(0, 0, true);
        }

        public override void OnBlockSetSimple(Chunk chunk, Index voxelIndex, ushort dir)
        {
        }

        /// <summary>
        /// Y angle is 180 for North, 270 for West, 90 for East, and 0 for anything else.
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
