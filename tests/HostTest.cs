using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine stand-in afresh, with its own persistent folder and the example's scenes.</summary>
public abstract class HostTest : IDisposable
{
	protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected HostTest()
	{
		EngineHost.Reset();
		EngineHost.Quiet = true;
		EngineHost.PersistentFolder = Folder;
		Scenes.Register();
	}

	protected static bool Logged(string part)
	{
		lock (EngineHost.Log) return EngineHost.Log.Exists(l => l.Contains(part));
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}
