// Stand-in for the game engine's legacy animation component (Animation, AnimationClip): nothing
// moves; a clip has a name and a length, and the component reads as playing until the clip played
// last has run its length.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;

		public AnimationClip() { }

		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class Animation : Behaviour
	{
		/// <summary>The clip Play() plays.</summary>
		public AnimationClip clip;
		private readonly List<AnimationClip> clips = new List<AnimationClip>();
		private AnimationClip playing;
		private float endTime;

		public bool isPlaying { get { return playing != null && Time.time < endTime; } }

		public void AddClip(AnimationClip added, string newName)
		{
			clips.RemoveAll(c => c.name == newName);
			clips.Add(new AnimationClip(newName, added.length));
			if (clip == null) clip = clips[clips.Count - 1];
		}

		public AnimationClip GetClip(string name) { return clips.Find(c => c.name == name); }

		public bool Play()
		{
			if (clip == null) return false;
			playing = clip;
			endTime = Time.time + clip.length;
			return true;
		}
	}
}
