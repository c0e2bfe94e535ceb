/*
 * Default voxel behaviour: player add and delete clicks, look highlighting, placement, change and
 * destroy callbacks, and contact with entities. An add click reads the event component of the held
 * block's prefab, so that block's CanPlace, spawn type and distance limit decide placement, while
 * delete uses the clicked block's own settings. Place, simple-set and changed callbacks
 * instantiate SpawnableItem turned by the voxel direction and register it with the chunk. The
 * unchanged OnBlockChange path and OnBlockDestroy clear a plant above and destroy that object.
 * Adjacent water is queued for update on place, change and destroy.
 */
using TelsaVel;
using UnityEngine;

namespace TelsaVel
{
    public class DefaultVoxelEvents : VoxelEvents
    {
        /// <summary>
        /// Prefab spawned at the block; its localPosition is used as an offset from the voxel
        /// position and its rotation as the base rotation; null spawns nothing.
        /// </summary>
        public GameObject SpawnableItem;
        /// <summary>
        /// Block id whose mesh the delete particles use; 0 strips the ParticleSystem from the
        /// spawned effect instead.
        /// </summary>
        public int particleBlockId;

        /// <summary>
        /// Minimum distance from the camera to the clicked voxel for an add to go ahead; the held
        /// block's value is used, not the clicked block's.
        /// </summary>
        public float spawnDistansNearLimit = 1.2f;

        /// <summary>
        /// Only SpawnType.Ground is tested in this code, and it refuses placement when the
        /// neighbour voxel is water.
        /// </summary>
        public SpawnType m_SpawnType = SpawnType.GroundAndWater;

        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            // adjacentIndex is the neighbour the new block would occupy; its position drives the
            // horizontal bounds check.
            Vector3 voxelPosition = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index);
            Vector3 adjacentVoxelPosition = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.adjacentIndex);

            if (buttonType == ButtonTypes.add)
            {
                // The plant-replacement branch passes this same voxelInfo to ChangeBlock, so the
                // flag is set here for it; the other branches build their own VoxelInfo with the
                // flag set.
                voxelInfo.bPlaySound = true;

                // The height limit is checked on the clicked voxel, whereas the x and z limits
                // below are checked on the neighbour.
                if (voxelPosition.y > Engine.highLimit)
                {
                    return;
                }

                // Keeps the new block inside a square of ±lengthLimit; for example, with
                // lengthLimit 100 a neighbour at x = 100.5 is rejected and one at exactly 100 is
                // allowed.
                if(adjacentVoxelPosition.x > (Engine.lengthLimit) || adjacentVoxelPosition.x < (-(Engine.lengthLimit))  || adjacentVoxelPosition.z > (Engine.lengthLimit) || adjacentVoxelPosition.z < (-(Engine.lengthLimit)))
                {
                    return;
                }

                // The held block's component is used, so holding a ladder applies the ladder's
                // CanPlace and direction logic even when the clicked block is grass.
                DefaultVoxelEvents DVE = Engine.GetVoxelGameObject(Inventory.HeldBlock).GetComponent<DefaultVoxelEvents>();

                if (Vector3.Distance(voxelPosition, Global.playerController.firstPerson.camera.transform.position) >= DVE.spawnDistansNearLimit)
                {
                    if (DVE.CanPlace(voxelInfo))
                    {
                        if (DVE.m_SpawnType == SpawnType.Ground && voxelInfo.GetAdjacentVoxelType().GetComponent<VoxelWaterEvents>() != null)
                        {
                            return;
                        }

                        ushort dir = DVE.GetDiraction(voxelInfo);

                        // The component is converted to bool through Unity's object conversion,
                        // true when it exists; character blocks skip the plant and water branches
                        // and always go through PlaceBlock.
                        bool isCharacter = Engine.GetVoxelGameObject(Inventory.HeldBlock).GetComponent<VoxelCharacterEvents>();

                        // A clicked plant is replaced in place by the held block rather than built
                        // beside; if the held block is also a plant, nothing is placed.
                        if (voxelInfo.GetVoxelType().VPlant && !isCharacter)
                        {
                            if (!Engine.GetVoxelType(Inventory.HeldBlock).VPlant)
                                Voxel.ChangeBlock(voxelInfo, Inventory.HeldBlock, dir);
                        }
                        else if (voxelInfo.GetAdjacentVoxelType().GetComponent<VoxelWaterEvents>() != null && !isCharacter)
                        {
                            // A water neighbour is overwritten with ChangeBlock instead of placed
                            // into.
                            Voxel.ChangeBlock(new VoxelInfo(voxelInfo.adjacentIndex, voxelInfo.chunk) { bPlaySound = true }, Inventory.HeldBlock, dir);
                        }
                        else
                        {
                            Voxel.PlaceBlock(new VoxelInfo(voxelInfo.adjacentIndex, voxelInfo.chunk) { bPlaySound = true }, Inventory.HeldBlock, dir);
                        }
                    }
                }
            }
            else if (buttonType == ButtonTypes.delete && voxelPosition.y >= Engine.lowLimit)
            {
                // Deletion only happens at or above lowLimit; the effect is spawned at the voxel
                // before it is destroyed.
                GameObject deleteParticle = Instantiate(Global.playerController.ps_DeleteBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Global.playerController.ps_DeleteBlock.transform.rotation);

                if (particleBlockId == 0)
                {
                    Destroy(deleteParticle.GetComponent<ParticleSystem>());
                }
                else
                {
                    deleteParticle.GetComponent<ParticleSystemRenderer>().mesh = Engine.GetVoxelType((ushort)particleBlockId).VMesh;
                }

                Voxel.DestroyBlock(voxelInfo);
            }
        }

        public override void OnLook(VoxelInfo voxelInfo, GameObject blockSelection)
        {
            if (blockSelection != null)
            {
                // A null selection object is ignored; otherwise the outline is moved to the voxel,
                // shown, and aligned with the chunk's rotation.
                blockSelection.transform.position = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index);
                blockSelection.GetComponent<Renderer>().enabled = true;
                blockSelection.transform.rotation = voxelInfo.chunk.transform.rotation;
            }
        }

        public override void OnBlockPlace(VoxelInfo voxelInfo)
        {
            Engine.EngineInstance.AddAdjacentWatersToUpdate(voxelInfo.chunk, voxelInfo.index);

            if (SpawnableItem != null)
            {
                // The voxel's direction is added on top of the prefab rotation, and the chunk
                // stores the object by index so GetSpawnedObject can later find it for removal.
                Vector3 spawnPosition = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index) + SpawnableItem.transform.localPosition;

                AdditionalInformation addInfo = new AdditionalInformation();
                addInfo.spawnedObj = MonoBehaviour.Instantiate(SpawnableItem, spawnPosition, SpawnableItem.transform.rotation);
                addInfo.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo.GetVoxel().dir);
                addInfo.spawnedObj.transform.parent = null;
                addInfo.index = voxelInfo.index;

                voxelInfo.chunk.SetSpawnedObject(addInfo);
            }

            // The add sound plays only when the caller flagged it.
            if (voxelInfo.bPlaySound == true)
            {
                Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
            }
        }

        /// <summary>
        /// Same spawn as OnBlockPlace, but the direction is passed in and there is no water update
        /// or sound.
        /// </summary>
        public override void OnBlockSetSimple(Chunk chunk, Index voxelIndex, ushort dir)
        {
            if (SpawnableItem != null)
            {
                Vector3 spawnPosition = chunk.VoxelIndexToPosition(voxelIndex) + SpawnableItem.transform.localPosition;

                AdditionalInformation addInfo = new AdditionalInformation();
                addInfo.spawnedObj = MonoBehaviour.Instantiate(SpawnableItem, spawnPosition, SpawnableItem.transform.rotation);
                addInfo.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)dir);
                addInfo.spawnedObj.transform.parent = null;
                addInfo.index = voxelIndex;

                chunk.SetSpawnedObject(addInfo);
            }
        }

        /// <summary>
        /// changed true behaves like a placement; changed false follows the same steps as
        /// OnBlockDestroy.
        /// </summary>
        public override void OnBlockChange(VoxelInfo voxelInfo, bool changed)
        {
            Engine.EngineInstance.AddAdjacentWatersToUpdate(voxelInfo.chunk, voxelInfo.index);

            if (changed)
            {
                if (SpawnableItem != null)
                {
                    Vector3 spawnPosition = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index) + SpawnableItem.transform.localPosition;

                    AdditionalInformation addInfo = new AdditionalInformation();
                    addInfo.spawnedObj = MonoBehaviour.Instantiate(SpawnableItem, spawnPosition, SpawnableItem.transform.rotation);
                    addInfo.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo.GetVoxel().dir);
                    addInfo.spawnedObj.transform.parent = null;
                    addInfo.index = voxelInfo.index;

                    voxelInfo.chunk.SetSpawnedObject(addInfo);
                }

                if (voxelInfo.bPlaySound == true)
                {
                    Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
                }
            }
            else
            {
                // Only a plant on the voxel directly above is cleared; any other block there is
                // left alone.
                Index adjTop = new Index(voxelInfo.index.x, voxelInfo.index.y + 1, voxelInfo.index.z);

                if (voxelInfo.chunk.GetVoxel(adjTop).data != 0)
                {
                    if (Engine.GetVoxelType(voxelInfo.chunk.GetVoxel(adjTop).data).VPlant == true)
                    {
                        voxelInfo.chunk.SetVoxel(adjTop, 0, 0, true);
                    }
                }

                GameObject obj = voxelInfo.chunk.GetSpawnedObject(voxelInfo.index);
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
        }

        public override void OnBlockDestroy(VoxelInfo voxelInfo)
        {
            Engine.EngineInstance.AddAdjacentWatersToUpdate(voxelInfo.chunk, voxelInfo.index);

            Index adjTop = new Index(voxelInfo.index.x, voxelInfo.index.y + 1, voxelInfo.index.z);

            if (voxelInfo.chunk.GetVoxel(adjTop).data != 0)
            {
                if (Engine.GetVoxelType(voxelInfo.chunk.GetVoxel(adjTop).data).VPlant == true)
                {
                    voxelInfo.chunk.SetVoxel(adjTop, 0, 0, true);
                }
            }

            GameObject obj = voxelInfo.chunk.GetSpawnedObject(voxelInfo.index);
            if (obj != null)
            {
                Destroy(obj);
            }
        }

        /// <summary>
        /// Only a PlayerController reacts on entry, starting JumpOver(10); other objects are
        /// ignored.
        /// </summary>
        public override void OnBlockEnter(GameObject enteringObject, VoxelInfo voxelInfo)
        {
            if (enteringObject.GetComponent<PlayerController>())
            {
                enteringObject.GetComponent<PlayerController>().StartCoroutine(enteringObject.GetComponent<PlayerController>().JumpOver(10));
                return;
            }
        }

        /// <summary>
        /// Checks run in order and the first match wins: player 5, Animal_AI 7, Bird_AI 1; objects
        /// with none of these are ignored.
        /// </summary>
        public override void OnBlockStay(GameObject stayingObject, VoxelInfo voxelInfo)
        {
            if (stayingObject.GetComponent<PlayerController>())
            {
                stayingObject.GetComponent<PlayerController>().StartCoroutine(stayingObject.GetComponent<PlayerController>().JumpOver(5));
            }
            else if (stayingObject.GetComponent<Animal_AI>())
            {
                stayingObject.GetComponent<Animal_AI>().StartCoroutine(stayingObject.GetComponent<Animal_AI>().JumpOver(7));
            }
            else if (stayingObject.GetComponent<Bird_AI>())
            {
                stayingObject.GetComponent<Bird_AI>().StartCoroutine(stayingObject.GetComponent<Bird_AI>().JumpOver(1));
            }
        }

        /// <summary>
        /// Steps one voxel from the index against the dominant axis of the player's forward vector
        /// (ties go to x, then y) and maps the horizontal neighbour this lands on to a rotation.
        /// Forward is unit length, so the dominant component is at least about 0.577 in magnitude
        /// and rounds to ±1. For example, forward (0.2, 0, 0.9) gives z − 1, which yields North if
        /// it equals the back neighbour. A vertical step matches none of the four and falls through
        /// to South.
        /// </summary>
        public override ushort GetDiraction(VoxelInfo voxelInfo)
        {
            Index adjForward = new Index(voxelInfo.index.x, voxelInfo.index.y, voxelInfo.index.z);

            if (Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.y) && Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.z))
            {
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

            if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.back)))
            {
                return (ushort)MeshRotation.North;
            }
            else if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.forward)))
            {
                return (ushort)MeshRotation.South;
            }
            else if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.left)))
            {
                return (ushort)MeshRotation.West;
            }
            else if (adjForward.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.right)))
            {
                return (ushort)MeshRotation.East;
            }

            return (ushort)MeshRotation.South;
        }
    }
}
