/*
 * Base for spawned creatures: a voxel ID and a flag set once a non-negative start direction is
 * given.
 */
using UnityEngine;

public class Character_AI : MonoBehaviour
{
    [System.NonSerialized]
    public int voxelID;
    [System.NonSerialized]
    public bool bStartRotationInitialized;

    public virtual void InitStartRotation(int dir)
    {
        if (dir < 0)
            return;

        bStartRotationInitialized = true;
    }
}
