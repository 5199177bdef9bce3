// Stand-in for the online backend SDK (Applicasa): its core reports that it has finished loading
// once its local store, a folder under persistentDataPath, is open.
using System.IO;
using UnityEngine;

namespace Applicasa
{
	public static class Core
	{
		internal static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "Applicasa"); }
		}

		public static bool isDoneLoading()
		{
			return Directory.CreateDirectory(Folder).Exists;
		}
	}
}
