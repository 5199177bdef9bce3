// Stand-in for the game engine's WWW download and AssetBundle: real HTTP through HttpClient (which
// honours http_proxy) and file:// reads, polled each frame; a bundle is the downloaded file's bytes.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public byte[] bytes { get; internal set; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task task;
		private byte[] data;
		private string failure;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			task = Task.Run(() => Fetch());
		}

		private async Task Fetch()
		{
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					string path = url.Substring(5);
					while (path.StartsWith("//")) path = path.Substring(1);
					data = File.ReadAllBytes(Uri.UnescapeDataString(path));
					return;
				}
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					data = await response.Content.ReadAsByteArrayAsync();
				}
			}
			catch (Exception e)
			{
				failure = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub, whereas Unity's WWW reports fractions while a
		/// download runs.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle
		{
			// This stub's bundle simply wraps the raw downloaded bytes, whereas Unity's WWW loads
			// a real asset bundle from the data.
			get { return isDone && failure == null && data != null ? new AssetBundle { name = Path.GetFileNameWithoutExtension(url), bytes = data } : null; }
		}

		public void Dispose() { }
	}
}
