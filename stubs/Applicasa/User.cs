// Stand-in for the online backend SDK (Applicasa): the user. The current user is unregistered until
// it registers or logs in; a registered user's record (password, balances, goods, saved fields) is
// a file under the store folder's users/, and the name of the logged-in user is kept in current.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Applicasa
{
	public class User
	{
		internal static User current;

		/// <summary>What the server holds for this user: password, balances, goods and saved fields.</summary>
		internal readonly Dictionary<string, string> record;

		public string UserName { get; private set; }
		public bool UserIsRegistered { get { return UserName != null; } }
		public string UserSaveGame { get; set; }
		public DateTime UserSaveTime { get; set; }
		public string UserHighestLevel { get; set; }

		public int UserMainCurrencyBalance { get { return Balance(Currency.MainCurrency); } }
		public int UserSecondaryCurrencyBalance { get { return Balance(Currency.SecondaryCurrency); } }

		internal User(string name, Dictionary<string, string> record)
		{
			UserName = name;
			this.record = record;
			string v;
			UserSaveGame = record.TryGetValue("UserSaveGame", out v) ? v : string.Empty;
			UserSaveTime = record.TryGetValue("UserSaveTime", out v) ? new DateTime(long.Parse(v, CultureInfo.InvariantCulture), DateTimeKind.Utc) : DateTime.MinValue;
			UserHighestLevel = record.TryGetValue("UserHighestLevel", out v) ? v : string.Empty;
		}

		public static User GetCurrentUser()
		{
			return Core.Open() ? current : null;
		}

		public static void Login(string name, string password, Action callback)
		{
			string v;
			if (!Core.Open())
				callback(false, Core.Fail("not initialised"), name, Actions.Login);
			else if (!File.Exists(Core.UserFile(name)))
				callback(false, Core.Fail("unknown user " + name), name, Actions.Login);
			else if (!Core.Read(Core.UserFile(name)).TryGetValue("password", out v) || v != password)
				callback(false, Core.Fail("wrong password"), name, Actions.Login);
			else
			{
				current = new User(name, Core.Read(Core.UserFile(name)));
				File.WriteAllText(Path.Combine(Core.Folder, "current.txt"), name);
				callback(true, new Error(), name, Actions.Login);
			}
		}

		/// <summary>Gives this unregistered user a name, keeping what it holds, and logs it in.</summary>
		public void Register(string name, string password, Action callback)
		{
			if (!Core.Open() || UserIsRegistered || File.Exists(Core.UserFile(name)))
			{
				callback(false, Core.Fail(UserIsRegistered ? "already registered" : "cannot register " + name), name, Actions.Register);
				return;
			}
			UserName = name;
			record["password"] = password;
			Keep();
			File.WriteAllText(Path.Combine(Core.Folder, "current.txt"), name);
			callback(true, new Error(), name, Actions.Register);
		}

		public void Save(Action callback)
		{
			record["UserSaveGame"] = UserSaveGame ?? string.Empty;
			record["UserSaveTime"] = UserSaveTime.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture);
			record["UserHighestLevel"] = UserHighestLevel ?? string.Empty;
			Keep();
			callback(true, new Error(), UserName, Actions.Update);
		}

		/// <summary>Stores the bytes under the store's files/ and points the field at them.</summary>
		public void UploadFile(byte[] data, Fields field, AMAZON_FILE_TYPES fileType, string ext, Action callback)
		{
			if (!Core.Open())
			{
				callback(false, Core.Fail("not initialised"), UserName, Actions.UploadFile);
				return;
			}
			string name = Guid.NewGuid().ToString("N") + ext;
			File.WriteAllBytes(Path.Combine(Core.Folder, "files", name), data);
			UserSaveGame = FileCache.Url + name;
			callback(true, new Error(), name, Actions.UploadFile);
		}

		internal int Balance(Currency kind)
		{
			return Count("balance." + kind);
		}

		internal int Count(string key)
		{
			string v;
			return record.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
		}

		internal void SetCount(string key, int value)
		{
			record[key] = value.ToString(CultureInfo.InvariantCulture);
			Keep();
		}

		/// <summary>Writes the record of a registered user; an unregistered one lives only in memory.</summary>
		private void Keep()
		{
			if (UserIsRegistered) Core.Write(Core.UserFile(UserName), record);
		}
	}
}
