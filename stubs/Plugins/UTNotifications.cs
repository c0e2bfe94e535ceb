// Stand-in for the notifications plug-in (UTNotifications): local notifications fall due in game time; pushes are delivered by the host.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Button
    {
    }

    public class ReceivedNotification
    {
        public int id;
        public IDictionary<string, string> userData;
    }

    public class Manager : MonoBehaviour
    {
        public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);
        public event OnNotificationsReceivedHandler OnNotificationsReceived;

        class Scheduled
        {
            public ReceivedNotification notification;
            public float dueTime;
            public int interval;
        }

        static Manager s_Instance;
        readonly List<Scheduled> m_Scheduled = new List<Scheduled>();

        public static Manager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject go = new GameObject("UTNotificationsManager");
                    s_Instance = go.AddComponent<Manager>();
                    DontDestroyOnLoad(go);
                }
                return s_Instance;
            }
        }

        /// <summary>Ids of the pending local notifications, in scheduling order.</summary>
        public IList<int> ScheduledIds
        {
            get { return m_Scheduled.ConvertAll(s => s.notification.id).AsReadOnly(); }
        }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            return true;
        }

        /// <summary>
        /// Title, text, profile, badge number and buttons are dropped and nothing is displayed in
        /// this stub, unlike the real plug-in, which builds the system notification it shows from
        /// them.
        /// </summary>
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
        {
            ScheduleNotificationRepeating(triggerInSeconds, 0, title, text, id, userData);
        }

        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
        {
            CancelNotification(id);
            Scheduled scheduled = new Scheduled();
            scheduled.notification = new ReceivedNotification { id = id, userData = userData == null ? null : new Dictionary<string, string>(userData) };
            scheduled.dueTime = Time.time + firstTriggerInSeconds;
            scheduled.interval = intervalSeconds;
            m_Scheduled.Add(scheduled);
        }

        public void CancelNotification(int id)
        {
            m_Scheduled.RemoveAll(s => s.notification.id == id);
        }

        public void CancelAllNotifications()
        {
            m_Scheduled.Clear();
        }

        /// <summary>Host hook: a push notification with this user data arrives.</summary>
        public void DeliverPush(IDictionary<string, string> userData)
        {
            Receive(new List<ReceivedNotification> { new ReceivedNotification { userData = userData } });
        }

        void Update()
        {
            List<ReceivedNotification> due = new List<ReceivedNotification>();
            foreach (Scheduled scheduled in m_Scheduled.ToArray())
            {
                if (scheduled.dueTime > Time.time)
                {
                    continue;
                }
                due.Add(scheduled.notification);
                if (scheduled.interval > 0)
                {
                    scheduled.dueTime += scheduled.interval;
                }
                else
                {
                    m_Scheduled.Remove(scheduled);
                }
            }
            if (due.Count > 0)
            {
                Receive(due);
            }
        }

        void Receive(IList<ReceivedNotification> notifications)
        {
            if (OnNotificationsReceived != null)
            {
                OnNotificationsReceived(notifications);
            }
        }
    }
}
