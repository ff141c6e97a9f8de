// Stand-in for Unity's audio components (not Unity's code): AudioSource keeps its clip and settings
// and "plays" for the clip's length by the loop's clock; AudioMixer keeps its parameters. No sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public class AudioSource : Behaviour
	{
		float m_StartTime = -1f, m_PausedTime;
		bool m_Paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float maxDistance { get; set; } = 500f;
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		float Length { get { return clip != null ? clip.length : 0f; } }
		public float time
		{
			get { if (m_StartTime < 0f) return 0f; float t = (m_Paused ? m_PausedTime : Time.time) - m_StartTime; return loop && Length > 0f ? t % Length : Math.Min(t, Length); }
			set { m_StartTime = (m_Paused ? m_PausedTime : Time.time) - value; }
		}
		public bool isPlaying
		{
			get { return m_StartTime >= 0f && !m_Paused && clip != null && (loop || Time.time - m_StartTime < Length); }
		}

		public void Play() { if (clip == null) return; m_StartTime = Time.time; m_Paused = false; }
		/// <summary>
		/// The delay is ignored here, so playback starts at once. In Unity the start is put off by
		/// that many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { m_StartTime = -1f; m_Paused = false; }
		public void Pause() { if (m_StartTime >= 0f && !m_Paused) { m_Paused = true; m_PausedTime = Time.time; } }
	}

}

namespace UnityEngine.Audio
{

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		/// <summary>
		/// This stores any name and always returns true. Unity returns false when the name is not
		/// an exposed parameter of the mixer.
		/// </summary>
		public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}
}
