/*
 * Keeps the held block id in a static field; SetHeldBlock also informs the player controller.
 */
using TelsaVel;
using UnityEngine;

namespace TelsaVel
{
    public class Inventory : MonoBehaviour
    {
        public static ushort HeldBlock;

        public void SetHeldBlock(ushort index)
        {
            HeldBlock = index;
            Global.playerController.SetCurrentBlock(index);
        }
    }
}
