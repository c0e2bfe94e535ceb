/*
 * Animation-event receivers that forward add-block and remove-block actions to the player's camera
 * events sender as BLOCK_CONTROL_BUTTON codes.
 */
using UnityEngine;

public class PlayerAnimationController : MonoBehaviour
{
    // Use this for initialization
    void Start () {
	
	}

    // Animation Down event
    public void AddBlock()
    {
        Global.playerController.cameraEventsSender.OnClickButton((int)BLOCK_CONTROL_BUTTON.ADD_BUTTON);
    }
    public void RemoveBlock()
    {
        Global.playerController.cameraEventsSender.OnClickButton((int)BLOCK_CONTROL_BUTTON.REMOVE_BUTTON);
    }
}
