using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// Describes one block type (on each object in Engine.Blocks) and places, changes and
    /// removes blocks, calling their VoxelEvents.
    /// </summary>
    public class Voxel : MonoBehaviour
    {
        public Transparency VTransparency;
        public bool VPlant;
        /// <summary>Own mesh; null means a plain cube.</summary>
        public Mesh VMesh;
        /// <summary>Which material / sub-mesh of the chunk the faces go to.</summary>
        public int VSubmeshIndex;
        /// <summary>Walked through: the faces go to the pass-through collider.</summary>
        public bool VPassable;

        /// <summary>
        /// A creature block spawns its character instead of setting a voxel.
        /// </summary>
        public static void PlaceBlock(VoxelInfo info, ushort id, ushort dir)
        {
            GameObject block = Engine.GetVoxelGameObject(id);
            VoxelCharacterEvents character = block != null ? block.GetComponent<VoxelCharacterEvents>() : null;
            if (character != null)
            {
                character.SpawnCharacter(info.chunk.VoxelIndexToPosition(info.index), id, info);
                return;
            }

            info.SetVoxel(id, dir, true);
            VoxelEvents events = GetEvents(id);
            if (events != null)
            {
                events.OnBlockPlace(info);
            }
        }

        public static void ChangeBlock(VoxelInfo info, ushort id, ushort dir)
        {
            VoxelEvents oldEvents = GetEvents(info.GetVoxel().data);
            if (oldEvents != null)
            {
                oldEvents.OnBlockChange(info, false);
            }

            info.SetVoxel(id, dir, true);
            VoxelEvents newEvents = GetEvents(id);
            if (newEvents != null)
            {
                newEvents.OnBlockChange(info, true);
            }
        }

        public static void DestroyBlock(VoxelInfo info)
        {
            VoxelEvents events = GetEvents(info.GetVoxel().data);
            if (events != null)
            {
                events.OnBlockDestroy(info);
            }

            info.SetVoxel(0, 0, true);
        }

        /// <summary>
        /// The events of a block id; null for a block without them (air).
        /// </summary>
        public static VoxelEvents GetEvents(ushort id)
        {
            GameObject block = Engine.GetVoxelGameObject(id);
            return block != null ? block.GetComponent<VoxelEvents>() : null;
        }
    }
}
