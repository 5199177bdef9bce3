// Stand-in for the online backend SDK (Applicasa): promotions and push messages. No promotion is
// ever offered here; push messages wait in the store folder's push.txt (one a line: message, badge,
// tag, dispatch time, separated by tabs) until they are cleared.
using System.Collections.Generic;
using System.IO;

namespace Applicasa
{
	public enum PromotionAction { Nothing }

	public enum PromotionResult { Dismissed }

	public class PromotionResultInfo
	{
		public string stringResult;
	}

	public class Promotion
	{
		public delegate void PromotionsAvailable(PromotionArray promotions);
		public delegate void PromotionResultDelegate(PromotionAction action, PromotionResult result, PromotionResultInfo info);

		public struct PromotionArray
		{
			internal Promotion[] items;
		}

		public static Promotion[] GetPromotionArray(PromotionArray array)
		{
			return array.items ?? new Promotion[0];
		}
	}

	public static class PromotionManager
	{
		/// <summary>No promotion is ever offered here, so the listener is never called.</summary>
		public static void SetLiKitPromotionDelegate(Promotion.PromotionsAvailable promotionsAvailable)
		{
		}
	}

	public class PushNotification
	{
		public string message;
		public int badge;
		public string tag;
		public string dispatch_time;

		private static string PushFile
		{
			get { return Path.Combine(Core.Folder, "push.txt"); }
		}

		private static string[] Pending()
		{
			return File.Exists(PushFile) ? File.ReadAllLines(PushFile) : new string[0];
		}

		public static int PendingNotificationCount()
		{
			return Pending().Length;
		}

		public static PushNotification pullMessage(int index)
		{
			string[] parts = Pending()[index].Split('\t');
			PushNotification pn = new PushNotification { message = parts[0] };
			if (parts.Length > 1) int.TryParse(parts[1], out pn.badge);
			if (parts.Length > 2) pn.tag = parts[2];
			if (parts.Length > 3) pn.dispatch_time = parts[3];
			return pn;
		}

		public static void ClearRemoteNotifications()
		{
			File.Delete(PushFile);
		}
	}
}
