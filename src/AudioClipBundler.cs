/*
 * Holds a list of clip settings set in the inspector and turns it into a dictionary keyed by clip
 * name, which the indexer reads. Initialize must run before the indexer or map is used, because
 * map stays null until then.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;

public class AudioClipBundler : MonoBehaviour
{
	#region Properties

	[SerializeField] private AudioMixer targetMixer;

	[SerializeField] private List<AudioSettings> clipinfos;

	#endregion


	#region Public Fields

	/// <summary>
	/// Stays null until Initialize runs. The indexer's getter throws KeyNotFoundException for a
	/// name that was never added.
	/// </summary>
	public Dictionary<string, AudioSettings> map;

	#endregion


	#region Public Indexer Properties

	public AudioSettings this[string name]
	{
		get
		{
			return map[name];
		}

		private set
		{
			map[name] = value;
		}
	}

	#endregion

	#region Public Methods

	public void Initialize()
	{
		//オーディオファイル名からAudioSettings構造体を取り出すmapを初期化
		map = new Dictionary<string, AudioSettings>();

		//inspectorからセットされたAudioSettingsリストを展開してmapにセットする
		for (int i = 0; i < clipinfos.Count; i++)
		{
			// Entries without a clip are skipped because the key comes from the clip's name.
			if (clipinfos[i].clip == null)
				continue;

			// Add throws if two entries share a clip name, so clip names within one bundler must
			// be unique.
			map.Add(clipinfos[i].clip.name, clipinfos[i]);
		}
	}

	#endregion

	#region Public Structs

	[System.Serializable]
	public struct AudioSettings
	{
		#region Public Fields

		public float startVolume;

		public AudioMixerGroup targetGroup;

		public AudioClip clip;
		
		public string description;

		public EvdeMex.App.ReversiD.Assets.AudioType internalAudioType;

		#endregion


		#region Public Methods

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Compares volume, mixer group name, clip name and audio type, but not description. It
		/// returns false whenever this instance's group or clip is null, even if the other's is
		/// null too.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is AudioSettings))
				return false;

			var data = (AudioSettings)obj;
			
			if(startVolume != data.startVolume)
				return false;

			if(targetGroup == null || targetGroup.name != data.targetGroup.name)
				return false;

			if(clip == null || clip.name != data.clip.name)
				return false;
			
			if(internalAudioType != data.internalAudioType)
				return false;

			return true;
		}

		#endregion
	}
	#endregion

}
