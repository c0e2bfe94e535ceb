/*
 * Hands a voxel's info to the global UI controller, which opens banner editing.
 */
using UnityEngine;
using TelsaVel;

public class InteractableBlocks : MonoBehaviour
{
    public void InformUIController(VoxelInfo cVoxelInfo)
    {
        // Inform UI_Controller
        Global.uiController.ShowBannerText(cVoxelInfo);
    }
}
