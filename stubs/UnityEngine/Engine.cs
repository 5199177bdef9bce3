// Stand-in for the game engine's player loop: the live objects, lifecycle messages found by name,
// coroutines and the frame order (Start, FixedUpdate once a frame, Update, coroutines, LateUpdate, OnGUI, end of frame, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal int waitFrame;
		internal float resumeAt;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	internal static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static bool inGui;

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
			methods[key] = found;
			return found;
		}

		internal static void Call(Component c, string message)
		{
			if (c.destroyed || !(c is MonoBehaviour)) return;
			// As in the engine, OnDisable only follows an OnEnable (not when Awake hides its own object).
			if (message == "OnEnable" || message == "OnDisable")
			{
				if (c.enableSent == (message == "OnEnable")) return;
				c.enableSent = message == "OnEnable";
			}
			MethodInfo m = FindMethod(c.GetType(), message, 0);
			if (m == null) return;
			object result;
			try { result = m.Invoke(c, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
			if (result is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, null);
		}

		internal static void Awake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			Call(c, "Awake");
		}

		internal static IEnumerator InvokeLater(MonoBehaviour owner, string method, float time)
		{
			yield return new WaitForSeconds(time);
			Call(owner, method);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { owner = owner, methodName = name };
			if (routine == null) { co.done = true; return co; }
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		private static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) Finish(co);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitFor = y;
				co.waitFrame = Time.frameCount;
				if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		private static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		internal static void Stop(Coroutine co) { if (co != null) Finish(co); }

		internal static void StopCoroutines(Component owner) { StopCoroutines(owner, null); }

		internal static void StopCoroutines(Component owner, string name)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner && (name == null || co.methodName == name)) Finish(co);
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			// Any other yielded value resumes on a later frame's first coroutine pass, after
			// Update; WaitForFixedUpdate is one of them, whereas Unity resumes it after the next
			// fixed-step FixedUpdate.
			return Time.frameCount > co.waitFrame;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && Ready(co, endOfFrame)) Advance(co);
		}

		internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

		private static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b && b.enabled && b.gameObject.activeInHierarchy) yield return b;
				}
			}
		}

		internal static void Frame(float dt)
		{
			Time.Advance(dt);
			foreach (MonoBehaviour b in LiveBehaviours()) if (!b.started) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in LiveBehaviours()) if (b.started) Call(b, "FixedUpdate");
			foreach (MonoBehaviour b in LiveBehaviours()) if (b.started) Call(b, "Update");
			RunCoroutines(false);
			foreach (MonoBehaviour b in LiveBehaviours()) if (b.started) Call(b, "LateUpdate");
			GUI.BeginFrame();
			inGui = true;
			// OnGUI runs once a frame here, whereas Unity calls it for several events each frame,
			// at least a layout and a repaint pass.
			foreach (MonoBehaviour b in LiveBehaviours()) Call(b, "OnGUI");
			inGui = false;
			GUI.EndFrame();
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
			{
				if (d.Value > Time.time) continue;
				destroyQueue.Remove(d);
				Object.DestroyImmediate(d.Key);
			}
			Input.EndFrame();
		}

		internal static void Clear(bool all)
		{
			foreach (GameObject go in Objects.ToArray())
				if (go && go.transform.parent == null && (all || !go.keepOnLoad)) go.DestroyNow();
			if (all) { coroutines.Clear(); destroyQueue.Clear(); }
		}
	}
}
