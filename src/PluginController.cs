/*
 * Starts the notification manager and, when a received notification's event_type names a reward,
 * adds coins to the saved balance; on resume it cancels pending local notifications.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelsaVel;
using CodeStage.AntiCheat.ObscuredTypes;
using UTNotifications;

public class PluginController : MonoBehaviour
{

	public GameObject m_Flurry;

	private void Awake()
	{

		// The handler is attached and the manager initialized only when no object named
		// UTNotificationsManager is in the scene.
		if (GameObject.Find("UTNotificationsManager") == null)
		{
			Debug.Log("Push");
			Manager.Instance.OnNotificationsReceived += Manager_Instance_OnNotificationsReceived;
			Manager.Instance.Initialize(true, 0, false);
		}
	}
	/// <summary>
	/// Adds _Coins to the stored Coins value; a missing key counts as 0.
	/// </summary>
	void GetPrizeFromPush(int _Coins)
	{
		int currCoins = ObscuredPrefs.GetInt("Coins", 0);
		currCoins += _Coins;
		ObscuredPrefs.SetInt("Coins", currCoins);
	}

	void Manager_Instance_OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
	{


		// Only the last notification in the batch is read: day7 pays 50, day20 100, day30 150,
		// day45 200, and day2 only logs.
		if (receivedNotifications[receivedNotifications.Count - 1].userData != null &&
			receivedNotifications[receivedNotifications.Count - 1].userData.ContainsKey("event_type"))
		{
			string eventValue = receivedNotifications[receivedNotifications.Count - 1].userData["event_type"];
			switch (eventValue)
			{
				case "day2":
					Debug.LogWarning("yeah " + eventValue);
					break;
				case "day7":
					Debug.LogWarning("yeah " + eventValue);
					GetPrizeFromPush(50);
					break;
				case "day20":
					Debug.LogWarning("yeah " + eventValue);
					GetPrizeFromPush(100);
					break;
				case "day30":
					Debug.LogWarning("yeah " + eventValue);
					GetPrizeFromPush(150);
					break;
				case "day45":
					Debug.LogWarning("yeah " + eventValue);
					GetPrizeFromPush(200);
					break;
				default:
					Debug.LogWarning("Unexpected event_type: " + eventValue);
					break;
			}

		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			if(!Engine.m_CanSendPush)
			{
				return;
			}
		}
		else
		{
			// Returning from pause cancels all pending local notifications.
			LocalNotificationController.CancelAll();
		}
	}


}
