// Stand-in for the device's local notification service (the engine's LocalNotification and
// NotificationServices): it keeps and lists what is scheduled; nothing is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class LocalNotification
	{
		public DateTime fireDate;
		public string alertBody;
	}

	public static class NotificationServices
	{
		private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

		public static LocalNotification[] scheduledLocalNotifications { get { return scheduled.ToArray(); } }
		public static void ScheduleLocalNotification(LocalNotification notification) { scheduled.Add(notification); }
		public static void CancelAllLocalNotifications() { scheduled.Clear(); }
	}
}
