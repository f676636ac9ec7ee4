// Stand-in for Unity's legacy Animation component: blank clips made on first use, time advancing each frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	// A placeholder clip: it has a name and a length, no curves.
	public class AnimationClip : Object
	{
		internal float seconds = 1;
		public float length { get { return seconds; } }
	}

	public class Animation : Behaviour, IEnumerable, IEngineCopied
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		bool autoPlayed;

		// How states left at WrapMode.Default wrap.
		public WrapMode wrapMode;

		// The default clip; when none was set, the first clip the component has (as the importer sets it).
		public AnimationClip clip
		{
			get { return defaultClip != null ? defaultClip : states.Count > 0 ? states[0].clip : null; }
			set { defaultClip = value; if (value != null) State(value.name, value); }
		}

		// A clip that does not exist yet is made blank (1 s long) on first use, so this is never null.
		public AnimationState this[string name] { get { return State(name, null); } }

		AnimationState State(string name, AnimationClip clip)
		{
			foreach (AnimationState s in states) if (s.name == name) { if (clip != null) s.clip = clip; return s; }
			AnimationState made = new AnimationState(name, clip ?? new AnimationClip { name = name });
			states.Add(made);
			return made;
		}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public bool IsPlaying(string name)
		{
			foreach (AnimationState s in states) if (s.name == name) return s.enabled;
			return false;
		}

		public bool Play() { AnimationClip c = clip; return c != null && Play(c.name, PlayMode.StopSameLayer); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		// Starts at once at full weight; a state already playing goes on from where it is.
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			StopOthers(s, mode, 0);
			s.enabled = true;
			s.weight = 1;
			return true;
		}

		public void CrossFade(string name) { CrossFade(name, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string name, float fadeLength) { CrossFade(name, fadeLength, PlayMode.StopSameLayer); }
		// Fades the state in to weight 1 over fadeLength seconds; the others (same layer or all) fade out and stop.
		public void CrossFade(string name, float fadeLength, PlayMode mode)
		{
			if (fadeLength <= 0) { Play(name, mode); return; }
			AnimationState s = this[name];
			StopOthers(s, mode, fadeLength);
			if (!s.enabled) { s.enabled = true; s.weight = 0; }
			s.FadeTo(1, fadeLength, false);
		}

		void StopOthers(AnimationState keep, PlayMode mode, float fadeLength)
		{
			foreach (AnimationState s in states)
			{
				if (s == keep || !s.enabled || (mode != PlayMode.StopAll && s.layer != keep.layer)) continue;
				if (fadeLength > 0) s.FadeTo(0, fadeLength, true);
				else s.Stop();
			}
		}

		public void Stop() { foreach (AnimationState s in states) s.Stop(); }
		public void Stop(string name)
		{
			foreach (AnimationState s in states) if (s.name == name) s.Stop();
		}

		// The clip the text screen shows: of the enabled states with weight, as Unity blends them: a higher layer
		// before a lower one, then the higher weight; overlays (additive) last.
		internal string PlayingClipName()
		{
			AnimationState best = null;
			foreach (AnimationState s in states)
			{
				if (!s.enabled || s.weight <= 0) continue;
				if (best == null || Rank(s) > Rank(best)) best = s;
			}
			return best != null ? best.name : null;
		}
		static float Rank(AnimationState s) { return s.weight + s.layer * 10 + (s.blendMode == AnimationBlendMode.Blend ? 1000 : 0); }

		internal override void Tick(float dt)
		{
			if (!autoPlayed)
			{
				autoPlayed = true;
				if (defaultClip != null && PlayingClipName() == null) Play();
			}
			foreach (AnimationState s in states.ToArray()) if (s.enabled) s.Advance(dt, wrapMode);
		}

		void IEngineCopied.CopyTo(Object copy, Dictionary<Object, Object> map)
		{
			Animation a = (Animation)copy;
			a.defaultClip = defaultClip;
			foreach (AnimationState s in states)
			{
				AnimationState c = a.State(s.name, s.clip);
				c.enabled = s.enabled; c.time = s.time; c.speed = s.speed; c.weight = s.weight; c.layer = s.layer;
				c.wrapMode = s.wrapMode; c.blendMode = s.blendMode;
			}
		}
	}

	public class AnimationState
	{
		float targetWeight, w;
		float fadeRate;
		bool stopWhenFaded;

		public string name;
		internal AnimationClip clip;
		public bool enabled;
		public float time;
		public float speed = 1;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public float length { get { return clip.length; } }
		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0; }
			set { time = value * length; }
		}
		// Setting the weight directly ends any fade.
		public float weight { get { return w; } set { w = targetWeight = value; fadeRate = 0; } }

		// A tracked reference: true while it exists.
		public static implicit operator bool(AnimationState s) { return s != null; }

		internal void FadeTo(float target, float seconds, bool stopAtZero)
		{
			targetWeight = target;
			fadeRate = Mathf.Abs(target - w) / seconds;
			stopWhenFaded = stopAtZero;
			if (fadeRate == 0 && stopAtZero && target == 0) Stop();
		}

		internal void Stop()
		{
			enabled = false;
			time = 0;
			fadeRate = 0;
		}

		internal void Advance(float dt, WrapMode fallback)
		{
			if (fadeRate > 0)
			{
				w = Mathf.MoveTowards(w, targetWeight, fadeRate * dt);
				if (w == targetWeight)
				{
					fadeRate = 0;
					if (stopWhenFaded && w == 0) { Stop(); return; }
				}
			}
			time += dt * speed;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : fallback != WrapMode.Default ? fallback : WrapMode.Once;
			float len = length;
			if (mode == WrapMode.Loop)
			{
				if (len > 0) time = Mathf.Repeat(time, len);
			}
			else if (mode == WrapMode.Once && (time >= len || time < 0)) Stop();
		}
	}
}
