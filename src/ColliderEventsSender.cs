using UnityEngine;
using TelsaVel;

/// <summary>
/// Tells the block at this object's position that the object entered it or stays in it.
/// </summary>
public class ColliderEventsSender : MonoBehaviour
{
    private VoxelInfo m_LastInfo;

    void Update()
    {
        VoxelInfo info = Engine.PositionToVoxelInfo(transform.position);
        if (info == null || info.GetVoxel().data == 0)
        {
            m_LastInfo = null;
            return;
        }

        VoxelEvents events = Voxel.GetEvents(info.GetVoxel().data);
        if (events != null)
        {
            if (m_LastInfo == null || m_LastInfo.chunk != info.chunk || !m_LastInfo.index.IsEqual(info.index))
            {
                events.OnBlockEnter(gameObject, info);
            }
            else
            {
                events.OnBlockStay(gameObject, info);
            }
        }
        m_LastInfo = info;
    }
}
