// Stand-in for the game engine's SystemInfo: what identifies this machine.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Environment.MachineName + "-" + Environment.UserName; }
		}
	}
}
