// Stand-in for Unity's animation types (not Unity's code): AnimationCurve and Keyframe evaluated for
// real (Hermite segments); Animator and Animation keep parameters and the state played, and time a
// state by the loop's clock (a state is taken to last its clip's length, 1 s when unknown); nothing
// moves by itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public struct Keyframe
	{
		// Serialized as Unity keeps them (a curve read from a resource file).
		[SerializeField] float m_Time, m_Value, m_InSlope, m_OutSlope;
		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InSlope; } set { m_InSlope = value; } }
		public float outTangent { get { return m_OutSlope; } set { m_OutSlope = value; } }
		public Keyframe(float time, float value) : this() { this.time = time; this.value = value; }
		public Keyframe(float time, float value, float inTangent, float outTangent) : this() { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_Curve.ToArray(); }
			set { m_Curve = new List<Keyframe>(value ?? new Keyframe[0]); m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public int length { get { return m_Curve.Count; } }
		public Keyframe this[int index] { get { return m_Curve[index]; } }
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Curve.Count && m_Curve[i].time < key.time) i++;
			if (i < m_Curve.Count && m_Curve[i].time == key.time) return -1;
			m_Curve.Insert(i, key);
			return i;
		}

		public float Evaluate(float time)
		{
			int n = m_Curve.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_Curve[0].value;
			float start = m_Curve[0].time, end = m_Curve[n - 1].time, len = end - start;
			if (time > end && len > 0f)
			{
				if (postWrapMode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, len);
				else if (postWrapMode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, len);
			}
			else if (time < start && len > 0f)
			{
				if (preWrapMode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, len);
				else if (preWrapMode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, len);
			}
			if (time <= start) return m_Curve[0].value;
			if (time >= end) return m_Curve[n - 1].value;
			int i = 1;
			while (m_Curve[i].time < time) i++;
			var a = m_Curve[i - 1]; var b = m_Curve[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
		}
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_Length, m_NormalizedTime;
		internal bool m_Loop;
		static string LastPart(string n) { int i = n.LastIndexOf('.'); return i >= 0 ? n.Substring(i + 1) : n; }
		public int fullPathHash { get { return m_Hash; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return 1f; } }
		public bool loop { get { return m_Loop; } }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		readonly Dictionary<int, int> m_StateHash = new Dictionary<int, int>();
		readonly Dictionary<int, float> m_StateStart = new Dictionary<int, float>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool isInitialized { get { return true; } }

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		/// <summary>
		/// The damping arguments are ignored and the value is set at once, unlike Unity, which
		/// moves it toward the value over time.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }
		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }
		public void SetTrigger(string name) { m_Triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { m_Triggers.Add(id); }

		public void Play(string stateName) { Play(StringToHash(LastPart(stateName)), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(LastPart(stateName)), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(LastPart(stateName)), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			// A negative layer falls back to layer 0, whereas in Unity -1 plays the first state
			// with that name on any layer.
			if (layer < 0) layer = 0;
			m_StateHash[layer] = stateNameHash;
			// normalizedTime is subtracted as seconds, so 0.5 starts the state half a second back,
			// not halfway through its length as in Unity.
			m_StateStart[layer] = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
		}
		static string LastPart(string n) { n = n ?? ""; int i = n.LastIndexOf('.'); return i >= 0 ? n.Substring(i + 1) : n; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			int h; float start;
			m_StateHash.TryGetValue(layerIndex, out h);
			if (!m_StateStart.TryGetValue(layerIndex, out start)) start = 0f;
			// Length is always 1 and loop stays false, so normalizedTime is seconds since Play
			// times speed, while Unity divides by the state's real length. For example, 3 s after
			// Play at speed 2 gives 6.
			return new AnimatorStateInfo { m_Hash = h, m_Length = 1f, m_NormalizedTime = (Time.time - start) * speed };
		}
		public void Rebind() { m_StateHash.Clear(); m_StateStart.Clear(); }
		/// <summary>
		/// Does nothing here, whereas Unity advances the animator by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public sealed class AnimationState
	{
		internal float m_Start;
		internal bool m_Playing;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length { get { return clip != null ? clip.length : 1f; } }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public float time { get { return m_Playing ? (Time.time - m_Start) * speed : 0f; } set { m_Start = Time.time - value / (speed == 0 ? 1f : speed); } }
		public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
	}

	// Legacy Animation: plays clips by name, a clip being "playing" for its length.
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		AnimationState State(string name)
		{
			if (name == null) name = clip != null ? clip.name : "";
			AnimationState s;
			// Unknown names get a new state here, unlike Unity, whose indexer returns null for a
			// clip it lacks.
			if (!m_States.TryGetValue(name, out s)) { s = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : null }; m_States[name] = s; }
			return s;
		}
		public AnimationState this[string name] { get { return State(name); } }
		public bool Play() { return Play(null, PlayMode.StopSameLayer); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return Play(null, mode); }
		public bool Play(string animation, PlayMode mode)
		{
			// The play mode is ignored and every state is stopped, whereas Unity's StopSameLayer
			// stops only the same layer. The method also returns true without a clip, where Unity
			// returns false.
			foreach (var o in m_States.Values) o.m_Playing = false;
			var s = State(animation);
			s.m_Playing = true; s.enabled = true; s.m_Start = Time.time;
			return true;
		}
		public void Stop() { foreach (var s in m_States.Values) s.m_Playing = false; }
		public void Stop(string name) { State(name).m_Playing = false; }
		public void Rewind() { foreach (var s in m_States.Values) s.m_Start = Time.time; }
		public void Rewind(string name) { State(name).m_Start = Time.time; }
		public bool isPlaying { get { foreach (var s in m_States.Values) if (Playing(s)) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return m_States.TryGetValue(name, out s) && Playing(s); }
		bool Playing(AnimationState s) { return s.m_Playing && (s.wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop || s.time < s.length); }
		public IEnumerator GetEnumerator() { return m_States.Values.GetEnumerator(); }
	}
}
