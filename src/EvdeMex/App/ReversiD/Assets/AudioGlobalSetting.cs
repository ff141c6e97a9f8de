/*
 * Defines serializable classes that mirror a JSON layout for global audio settings, plus a
 * ScriptableObject that holds them. Before each serialization, the asset rebuilds its mix group
 * list with one entry per pair of AudioType and AudioChannelType. Each entry gets the tag
 * "Type_Channel", the mixer's start volume and the channel count from ToChannelCount. The
 * AudioMixer class here is separate from UnityEngine.Audio.AudioMixer, which is why other code
 * names the engine type in full.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
	#region Json Mapping Classes
	
	[Serializable]
	public class GlobalConstants
	{
		[Tooltip("基本的には32を使用して下さい")]
		public int maxNodeCount;
		[Tooltip("基本的には2を利用して下さい")]
		public int maxStreams;
		[Tooltip("true にした場合バンクロード完了に時間がかかるため、基本的にはfalseを指定して下さい")]
		public bool decodeAtLoading;
	}
	[Serializable]
	public class AudioMixer
	{
		public double startVolume = 1;
		/// <summary>
		/// Hidden in the inspector because OnBeforeSerialize regenerates the list, so manual edits
		/// would be lost.
		/// </summary>
		[HideInInspector]
		public List<AudioMixGroup> audioMixGroups = new List<AudioMixGroup>();
	}

	[Serializable]
	public class AudioMixGroup
	{
		public string tag = "TAG";
		public double startVolume = 1;
		public int channelCount = 1;
	}

	[Serializable]
	public class AdditionalConfiguration
	{
		public LimitGroup[] limitGroups = new LimitGroup[]{};
		public DuckingInfo[] duckingInfo = new DuckingInfo[]{};
	}

	[Serializable]
	public class LimitGroup
	{
		public string name;
		public int limit;
	}

	[Serializable]
	public class DuckingInfo
	{
		public string name;
		public string target;
		public int percentage;
		public float fadeIn;
		public float fadeOut;
	}
	#endregion

	[Serializable]
	public class AudioGlobalSetting : ScriptableObject, ISerializationCallbackReceiver
	{
		public GlobalConstants globalConstants;
		public AudioMixer audioMixer;
		public AdditionalConfiguration additionalConfiguration;
		
		public void OnBeforeSerialize()
		{
			// Clearing first means each save fully replaces the groups instead of appending
			// duplicates.
			audioMixer.audioMixGroups.Clear();
			var audioTypes = (AudioType[])Enum.GetValues(typeof(AudioType));
			var audioChannelTypes = (AudioChannelType[])Enum.GetValues(typeof(AudioChannelType));
			foreach (var it1 in audioTypes)
			{
				foreach (var it2 in audioChannelTypes)
				{
					AudioMixGroup mg = new AudioMixGroup();
					// The tag joins the enum names with an underscore, such as "BGM_" plus the
					// channel type's name.
					mg.tag = it1.ToString() + "_" + it2.ToString();
					mg.startVolume = audioMixer.startVolume;
					mg.channelCount = it2.ToChannelCount();
					audioMixer.audioMixGroups.Add(mg);
				}
			}
		}

		public void OnAfterDeserialize()
		{
		}
	}
}
