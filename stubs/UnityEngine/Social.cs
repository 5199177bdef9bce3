// Stand-in for the game engine's social API (Social, UnityEngine.SocialPlatforms): plain sign-in
// that works locally, the local user being signed in at once; there is no achievements screen to
// show, so showing it is logged.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		double percentCompleted { get; set; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public class LocalUser : ILocalUser
	{
		private bool m_authenticated;

		public bool authenticated { get { return m_authenticated; } }

		public void Authenticate(Action<bool> callback)
		{
			m_authenticated = true;
			if (callback != null) callback(true);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private static readonly SocialPlatforms.ILocalUser user = new SocialPlatforms.LocalUser();

		public static SocialPlatforms.ILocalUser localUser { get { return user; } }

		public static void ShowAchievementsUI()
		{
			Debug.Log("Social: achievements UI");
		}
	}
}
