/*
 * Spawns character prefabs at a position and tags their Character_AI with the block id that
 * produced them. The three-argument form also turns the character using the same dominant-axis
 * step as GetDiraction. All other block behaviour comes from DefaultVoxelEvents.
 */
using UnityEngine;
using TelsaVel;

namespace TelsaVel
{
    public class VoxelCharacterEvents : DefaultVoxelEvents
    {
        /// <summary>
        /// No rotation is applied here; a null SpawnableItem does nothing, and a prefab without
        /// Character_AI still spawns but gets no id.
        /// </summary>
        public void SpawnCharacter(Vector3 pos, ushort id)
        {
            if (SpawnableItem != null)
            {
                // The prefab's localPosition is an offset added to the given position.
                Vector3 spawnPosition = pos + SpawnableItem.transform.localPosition;

                GameObject obj = MonoBehaviour.Instantiate(SpawnableItem, spawnPosition, SpawnableItem.transform.rotation);

                Character_AI characterAI = obj.GetComponent<Character_AI>();

                if (characterAI != null)
                {
                    characterAI.voxelID = id;
                }
            }
        }

        /// <summary>
        /// This variant also sets a start rotation by snapping the player's forward vector to its
        /// dominant axis, as in GetDiraction. The codes are 0 for forward, 1 for back, 2 for left
        /// and 3 for right; -1 is used when the vertical axis dominates. A prefab without
        /// Character_AI spawns unturned.
        /// </summary>
        public void SpawnCharacter(Vector3 pos, ushort id, VoxelInfo voxelInfo)
        {
            if (SpawnableItem != null)
            {
                Vector3 spawnPosition = pos + SpawnableItem.transform.localPosition;

                GameObject obj = MonoBehaviour.Instantiate(SpawnableItem, spawnPosition, SpawnableItem.transform.rotation);

                Character_AI characterAI = obj.GetComponent<Character_AI>();

                if (characterAI != null)
                {
                    characterAI.voxelID = id;
                }
                else
                {
                    return;
                }

                // Starts at the voxel index and steps one voxel against the dominant axis of the
                // player's forward vector, with ties going to x, then y.
                Index adjForward = new Index(voxelInfo.index.x, voxelInfo.index.y, voxelInfo.index.z);

                if (Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.y) && Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.z))
                {
                    // Forward is unit length, so the dominant component rounds to ±1; for example,
                    // x = −0.8 rounds to −1 and adds 1 to x.
                    adjForward.x -= Mathf.RoundToInt(Global.playerController.transform.forward.x);
                }
                else if (Mathf.Abs(Global.playerController.transform.forward.y) >= Mathf.Abs(Global.playerController.transform.forward.z))
                {
                    adjForward.y -= Mathf.RoundToInt(Global.playerController.transform.forward.y);
                }
                else
                {
                    adjForward.z -= Mathf.RoundToInt(Global.playerController.transform.forward.z);
                }

                // The forward neighbour gives code 0, the same neighbour that GetDiraction maps to
                // South.
                if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.forward)))
                {
                    characterAI.InitStartRotation(0);
                }
                else if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.back)))
                {
                    characterAI.InitStartRotation(1);
                }
                else if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.left)))
                {
                    characterAI.InitStartRotation(2);
                }
                else if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.right)))
                {
                    characterAI.InitStartRotation(3);
                }
                else
                {
                    characterAI.InitStartRotation(-1);
                }
            }
        }
    }
}
