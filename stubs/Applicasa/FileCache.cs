// Stand-in for the online backend SDK (Applicasa): its file cache. Files uploaded to the backend
// (the store folder's files/) are served back by their URL; any other URL is not in the cache.
using System.IO;

namespace Applicasa
{
	public static class FileCache
	{
		internal const string Url = "http://127.0.0.1/applicasa/files/";

		public delegate void GetFileData(bool success, Error error, ByteArray bytes);

		public struct ByteArray
		{
			internal byte[] data;
		}

		public static void GetCachedData(string url, GetFileData callback)
		{
			string file = url.StartsWith(Url) ? Path.Combine(Core.Folder, "files", Path.GetFileName(url.Substring(Url.Length))) : null;
			if (file != null && File.Exists(file))
				callback(true, new Error(), new ByteArray { data = File.ReadAllBytes(file) });
			else
				callback(false, Core.Fail("not in the cache: " + url), new ByteArray());
		}

		public static byte[] GetByteArray(ByteArray bytes)
		{
			return bytes.data;
		}
	}
}
