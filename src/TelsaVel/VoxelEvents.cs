/*
 * Voxel.GetEvents finds this component on a block type's object, and Voxel's place, change and
 * destroy calls invoke the matching hook, so a subclass overrides only the hooks it needs.
 */
using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// Hooks a block type reacts to; the base does nothing.
    /// </summary>
    public class VoxelEvents : MonoBehaviour
    {
        public virtual void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
        }

        public virtual void OnLook(VoxelInfo voxelInfo, GameObject blockSelection)
        {
        }

        public virtual void OnBlockPlace(VoxelInfo voxelInfo)
        {
        }

        public virtual void OnBlockSetSimple(Chunk chunk, Index voxelIndex, ushort dir)
        {
        }

        /// <summary>
        /// Voxel.ChangeBlock calls this on the old block's events with false before the voxel is
        /// overwritten, then on the new block's events with true.
        /// </summary>
        public virtual void OnBlockChange(VoxelInfo voxelInfo, bool changed)
        {
        }

        public virtual void OnBlockDestroy(VoxelInfo voxelInfo)
        {
        }

        public virtual void OnBlockEnter(GameObject enteringObject, VoxelInfo voxelInfo)
        {
        }

        public virtual void OnBlockStay(GameObject stayingObject, VoxelInfo voxelInfo)
        {
        }

        public virtual ushort GetDiraction(VoxelInfo voxelInfo)
        {
            // 0 read as a MeshRotation is South, the unturned facing.
            return 0;
        }

        public virtual bool CanPlace(VoxelInfo voxelInfo)
        {
            return true;
        }
    }
}
