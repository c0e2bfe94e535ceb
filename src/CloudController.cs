/*
 * Keeps the cloud groups near the player. Initialize centres this object on the player at its own
 * height, collects its children and applies the show flag. It then starts a once-per-second check
 * that moves any group more than 205 units off on x or z by 400 units to the other side.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudController : MonoBehaviour
{
    [HideInInspector]
    public bool bShowClouds = true;

    List<Transform> cloudGroups = new List<Transform>();

    // Use this for initialization
    void Awake ()
    {
        Global.cloudController = this;
    }
    
    // Update is called once per frame
    void Update ()
    {
        
    }

    public void Initialize()
    {   
        Vector3 pos = Global.playerController.transform.position;
        pos.y = transform.position.y;
        transform.position = pos;

        for(int i=0;i< transform.childCount; i++)
        {
            cloudGroups.Add(transform.GetChild(i));
        }

        ShowCloud(bShowClouds);

        InvokeRepeating("CheckDistance", 1.0f, 1.0f);
    }

    void CheckDistance()
    {
        Vector3 pos;
        Vector3 playerPos = Global.playerController.transform.position;

        for (int i = 0; i < cloudGroups.Count; i++)
        {
            pos = cloudGroups[i].transform.position;

            // E.g. a group at x 250 with the player at 0 moves to -150.
            if (pos.x - playerPos.x > 205)
                pos.x -= 400;
            else if (pos.x - playerPos.x < -205)
                pos.x += 400;

            if (pos.z - playerPos.z > 205)
                pos.z -= 400;
            else if (pos.z - playerPos.z < -205)
                pos.z += 400;

            cloudGroups[i].transform.position = pos;
        }
    }

    /// <summary>
    /// Before Initialize the list is empty, so only the flag is stored and applied later.
    /// </summary>
    public void ShowCloud(bool show)
    {
        bShowClouds = show;

        for (int i = 0; i < cloudGroups.Count; i++)
        {
            cloudGroups[i].gameObject.SetActive(show);
        }
    }
}
