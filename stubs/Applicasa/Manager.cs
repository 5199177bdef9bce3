// Stand-in for the online backend SDK (Applicasa): start-up and shutdown, the session, and the
// shared callback types. There is no in-app purchase store here, so the purchase-enabled
// initialisation fails; the plain one opens the local store.
using System;
using System.Collections;
using UnityEngine;

namespace Applicasa
{
	public delegate void Action(bool success, Error error, string itemID, Actions action);

	public enum Actions { Login, Register, Update, UploadFile, Purchase, Give, Use }

	public enum Currency { MainCurrency, SecondaryCurrency, RealMoney }

	public enum Fields { UserSaveGame }

	public enum AMAZON_FILE_TYPES { TEXT }

	public struct Error
	{
		public int Id;
		public string Message;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}

	public static class Manager
	{
		public delegate void CallbackInitialize(bool success, Error error);
		public delegate void CallbackInitializeIAP(bool success, Error error);

		public static IEnumerator initApplicasaIAP(CallbackInitializeIAP callback)
		{
			yield return null;
			callback(false, Core.Fail(Core.IAPStatus()));
		}

		public static IEnumerator initApplicasa(CallbackInitialize callback)
		{
			yield return null;
			Core.Start();
			callback(true, new Error());
		}

		public static void Stop()
		{
			Core.Stop();
			Debug.Log("Applicasa stopped");
		}
	}

	public static class Session
	{
		public static void SessionEnd()
		{
			Debug.Log("Applicasa session ended");
		}
	}
}
