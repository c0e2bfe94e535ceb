using UnityEngine;
using TelsaVel;

/// <summary>
/// The block control buttons, in the order of TelsaVel.ButtonTypes.
/// </summary>
public enum BLOCK_CONTROL_BUTTON { ADD_BUTTON, REMOVE_BUTTON, TOGGLE_BUTTON }

/// <summary>
/// Casts a ray from the active camera each frame, marks the block looked at, and sends the block
/// control buttons to that block or to the creature looked at.
/// </summary>
public class CameraEventsSender : MonoBehaviour
{
    public float Range = 5;
    public GameObject blockSelection;

    private VoxelInfo m_VoxelInfo;
    private Animal_Enemy_AI m_Creature;

    public VoxelInfo CurrentVoxelInfo
    {
        get { return m_VoxelInfo; }
    }

    void Update()
    {
        PlayerController player = Global.playerController;
        GameObject cam = player.cameraMode == PlayerController.CameraMode.ThirdPerson ? player.thirdPerson.camera : player.firstPerson.camera;

        m_VoxelInfo = null;
        m_Creature = null;
        VoxelEvents events = null;

        RaycastHit[] hits = Physics.RaycastAll(cam.transform.position, cam.transform.forward, Range);
        for (int i = 0; i < hits.Length; i++)
        {
            Collider col = hits[i].collider;
            if (IsOwn(col.transform))
            {
                continue;
            }

            // Pass-through faces (water, plants) sit on their own collider object, which points
            // back to its chunk.
            Chunk chunk = col.GetComponent<Chunk>();
            ChunkExtension extension = col.GetComponent<ChunkExtension>();
            if (chunk == null && extension != null && extension.m_Parent != null)
            {
                chunk = extension.m_Parent.GetComponent<Chunk>();
            }

            if (chunk != null)
            {
                m_VoxelInfo = Engine.RaycastHitToVoxelInfo(hits[i]);
                events = GetEvents(m_VoxelInfo);
                if (events == null)
                {
                    m_VoxelInfo = null;
                }
            }
            else if (col.isTrigger && col.GetComponent<Animal_Enemy_AI>() == null)
            {
                // Other triggers (ladders) do not block the view.
                continue;
            }
            else
            {
                m_Creature = col.GetComponent<Animal_Enemy_AI>();
            }
            break;
        }

        if (events != null)
        {
            events.OnLook(m_VoxelInfo, blockSelection);
        }
        else if (blockSelection != null)
        {
            blockSelection.GetComponent<Renderer>().enabled = false;
        }

        if (Global.uiController != null)
        {
            // While lying or sitting the toggle button stays, to stand up again.
            Global.uiController.EnableToggle(player.currentCondition != PlayerController.Condition.Stand || events is VoxelToggleEvents);
        }
    }

    /// <summary>
    /// Called by the animation events (add, remove) and by the toggle button.
    /// </summary>
    public void OnClickButton(int button)
    {
        PlayerController player = Global.playerController;
        if (button == (int)BLOCK_CONTROL_BUTTON.TOGGLE_BUTTON && player.currentCondition != PlayerController.Condition.Stand)
        {
            player.ChangeCondition(PlayerController.Condition.Stand, Vector3.zero, Vector3.zero);
            return;
        }

        if (m_VoxelInfo != null)
        {
            // The block may have changed since the last look, so its events are fetched again.
            VoxelEvents events = GetEvents(m_VoxelInfo);
            if (events != null)
            {
                events.OnButtonClick((ButtonTypes)button, m_VoxelInfo);
            }
        }
        else if (m_Creature != null && button == (int)BLOCK_CONTROL_BUTTON.REMOVE_BUTTON)
        {
            m_Creature.TakeDamage(player.m_Damage);
        }
    }

    private VoxelEvents GetEvents(VoxelInfo info)
    {
        if (info == null || info.chunk == null)
        {
            return null;
        }
        return Voxel.GetEvents(info.GetVoxel().data);
    }

    private bool IsOwn(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t == transform)
            {
                return true;
            }
        }
        return false;
    }
}
