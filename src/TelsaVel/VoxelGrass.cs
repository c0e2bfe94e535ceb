/*
 * Grass placement does nothing: no item spawn, water update or sound.
 */
using UnityEngine;

namespace TelsaVel
{
    public class VoxelGrass : DefaultVoxelEvents
    {
        public override void OnBlockPlace(VoxelInfo voxelInfo)
        {
            
        }
    }
}
