/*
 * A scene singleton that owns a pool of AudioSources, plus static methods built around it. Banks
 * (AudioClipBundler objects from asset bundles) are loaded and unloaded with reference counts.
 * Clips are played by name using pooled sources, playing sources are tracked per AudioType, and
 * mixer volume and mute are set. The required order is: Awake stores the instance and fills the
 * pool; then the Initialize coroutine indexes bank names, loads the mixer, fills the per-type
 * tables and subscribes to bank-load completion; only then are LoadBankAsync and PlayAudioEvent
 * usable. TearDown stops playback, unloads banks and the mixer, and refills the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using EvdeMex.App.ReversiD.Utils;

using UnityEngine;
using UnityEngine.Audio;

namespace EvdeMex.App.ReversiD.Assets
{
	public class AudioManager : MonoBehaviour
	{
		#region Static Properties

		/// <summary>
		/// Set in Awake. Bank completion, UnloadBank, PlayAudioEvent's fallback and TearDown all
		/// dereference it, so a live instance must exist.
		/// </summary>
		private static AudioManager m_Instance
		{
			get; set;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// 外部からPlayAudioEventを利用出来るようにインスタンスへの参照を保持
		/// </summary>
		private void Awake()
		{
			m_Instance = this;

			InitUnityAudio();
		}

		/// <summary>
		/// Audioプーリングの初期化処理
		/// </summary>
		private void InitUnityAudio()
		{
			//AudioSourcePoolをクリアする
			m_AudioSourcePool.Clear();
			//inspectorからセットされたAudioSourceの展開
			for (int i = 0; i < audioSources.Count; i++)
			{
				// Each source is reset so no clip or mixer group carries over. This matters when
				// TearDown calls this method again.
				if (audioSources[i].isPlaying)
					audioSources[i].Stop();

				audioSources[i].clip = null;
				audioSources[i].outputAudioMixerGroup = null;
				audioSources[i].playOnAwake = false;
				//0,1番目をBGM用に追加
				if (i < 2)
				{
					m_BgmSlot[i] = audioSources[i];
					m_BgmSlot[i].loop = true;
				}
				else//2番目以降をAudioSourceProolに
				{
					// The pool was cleared above, so calling this again re-queues every source
					// once instead of twice.
					m_AudioSourcePool.Enqueue(audioSources[i]);
				}
			}
		}

		public static IEnumerator Initialize (Action errorCallback = null)
		{
			ApplicationUtils.SetProgressOnLockStage(75);
			var assetlist = AssetBundleUtils.GetAudioBankAssetNames();
			m_BankList.Clear();
			m_DBankList.Clear();
			foreach (var assetname in assetlist)
			{
				// The key is the text after the last '/', so "a/b/common" becomes "common". With
				// no slash, -1 + 1 = 0 keeps the whole name. Duplicate short names throw in Add.
				var str = assetname.Substring(assetname.LastIndexOf("/") + 1);
				if (assetname.Contains("voice"))
				{
					m_DBankList.Add(str, assetname);
				}
				else
				{
					m_BankList.Add(str, assetname);
				}
			}
			ApplicationUtils.SetProgressOnLockStage(77);
			var alo = AssetBundleManager.LoadAssetAsync("audiounity/mixer", "mixer", typeof(UnityEngine.Audio.AudioMixer));

			ApplicationUtils.SetProgressOnLockStage(80);

			// If loading fails, the method exits before m_Mixer is set, so IsInitialized stays
			// false.
			yield return alo;

			if(!string.IsNullOrEmpty(alo.error))
			{
				if(errorCallback != null)
					errorCallback();

				yield break;
			}

			ApplicationUtils.SetProgressOnLockStage(84);
			m_Mixer = alo.GetAsset<UnityEngine.Audio.AudioMixer>();

			// Every AudioType gets an entry here. PlayAudioEvent, SetVolume and SetMute index
			// these tables without checks, so they need Initialize to have run first.
			foreach (AudioType audioType in Enum.GetValues (typeof(AudioType)))
			{
				m_PlayingChannels[audioType] = new List<AudioSource> ();
				m_VolumeSettings[audioType] = 1.0f;
				m_MuteSettings[audioType] = false;
			}

			AssetOperationManager.AddFinishedEventListener<AudioLoadBankOperation> (OnLoadBankOperationFinished);

			ApplicationUtils.SetProgressOnLockStage(87);

			yield break;
		}

		public static bool IsInitialized()
		{
			return m_Mixer != null;
		}

		#endregion
		#region Audio Events

		private static void OnLoadBankOperationFinished(AssetAsyncOperation operation)
		{
			// Registered only for AudioLoadBankOperation, so the cast succeeds. A recorded error
			// makes the next LoadBankAsync for that bank start over.
			var op = operation as AudioLoadBankOperation;
			var bankName = op.bankName;

			if(op.error == null)
			{
				m_LoadedAudioBank[bankName] = op.bank;
				op.bank.transform.parent = m_Instance.transform;
			}
			else
				m_LoadedAudioBankErrors[bankName] = op.error;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// バンク名からアセットバンドル名を検索
		/// </summary>
		/// <param name="bankName"></param>
		/// <returns></returns>
		public static string GetAssetBundleNameFromBankName(string bankName)
		{
			// The non-voice list is checked first. Returns null when the name is in neither list.
			return m_BankList.ContainsKey(bankName) ? m_BankList[bankName] : m_DBankList.ContainsKey(bankName) ? m_DBankList[bankName] : null;
		}

		/// <summary>
		/// バンクを読み込むメソッド
		/// 参照カウントに依存なしで呼び出し可能
		/// </summary>
		/// <param name="bankName">bankNameに使用するアセット名</param>
		public static AudioLoadBankOperation LoadBankAsync(string bankName)
		{
			// Lowercased so lookups match keys regardless of case. Direct callers of
			// GetAssetBundleNameFromBankName get no such normalization.
			bankName = bankName.ToLowerInvariant();
			var assetbundlename = GetAssetBundleNameFromBankName(bankName);

			// An unknown bank gets an operation with a count of 0 and no reference is recorded.
			if(string.IsNullOrEmpty(assetbundlename))
				return new AudioLoadBankOperation(bankName, assetbundlename, 0);

			//予め読み込まれている場合は参照カウントをインクリメント
			if(m_AudioClipBundlerReferencedCounts.ContainsKey(bankName))
			{
				// The first load sets the count to 1 and each repeat adds one. After a recorded
				// failure, the block below resets it to 1 regardless.
				m_AudioClipBundlerReferencedCounts[bankName]++;
			}
			//読み込まれていない場合は参照カウントを1として行う
			else
			{
				m_AudioClipBundlerReferencedCounts[bankName] = 1;
			}

			//前もって読み込みに失敗していた場合は強制的に新規ロードを行う
			if(m_LoadedAudioBankErrors.ContainsKey(bankName))
			{
				m_AudioClipBundlerReferencedCounts[bankName] = 1;
				m_LoadedAudioBankErrors.Remove(bankName);
			}
			
			var referencedAudioClipBundlerCount = m_AudioClipBundlerReferencedCounts[bankName];
			var operation = new AudioLoadBankOperation (bankName, assetbundlename, referencedAudioClipBundlerCount);

			return operation;
		}

		//渡されたConditionがtrueになって二つフレームが過ぎた時に渡されたactionを持続する
		private static IEnumerator ConditionalAction(Func<bool> condition, Action action)
		{
			// After the condition becomes true, the action runs two frames later.
			while(!condition())
				yield return null;

			yield return null;
			yield return null;

			action();
		}

		/// <summary>
		/// Scene上にインスタンスを生成したAudioClipBundlerを削除してAudioClipの参照を解除
		/// AssetBundleを参照しているか確認してAssetBundleのアンロードを行う
		/// 参照カウントに依存
		/// </summary>
		/// <param name="bankName"></param>
		public static void UnloadBank(string bankName)
		{
			bankName = bankName.ToLowerInvariant();
			AudioClipBundler bundler;
			if(!m_LoadedAudioBank.TryGetValue(bankName, out bundler))
				return;

			// A bank not yet in m_LoadedAudioBank returns above without decrementing. The count is
			// clamped at 0.
			m_AudioClipBundlerReferencedCounts[bankName] = Mathf.Max(0, m_AudioClipBundlerReferencedCounts[bankName] - 1);

			if(m_AudioClipBundlerReferencedCounts[bankName] == 0) //参照カウントが0になったら
			{
				AudioClipBundler asb = m_LoadedAudioBank[bankName]; //対象のAudioClipBundlerを取得
				//AudioClipBundlerを参照してしまってるAudioClipをStopさせる
				List<string> waitingList = new List<string>();
				AudioSource source;
				foreach (AudioClipBundler.AudioSettings asd in asb.map.Values)
				{
					// IsPlaying finds the first source whose clip has this name, so only one
					// source per clip is stopped here.
					if(IsPlaying(asd.clip.name, out source))
					{
						source.Stop();
						waitingList.Add(asd.clip.name);
					}
				}
				m_LoadedAudioBank.Remove(bankName);
				GameObject.Destroy(asb.gameObject);

				//音が全て止まるまで


				var assetbundlename = GetAssetBundleNameFromBankName(bankName);
				// Waits until no tracked source still has one of the stopped clip names, then
				// unloads the bundle. The bundler object itself is destroyed immediately above.
				m_Instance.StartCoroutine(ConditionalAction(
					() => waitingList.Count == 0 || !waitingList.Any(name => IsPlaying(name, out source)),
					() => AssetBundleManager.UnloadAssetBundle(assetbundlename, false)
				));
			}
		}

		/// <summary>
		/// Does not lowercase the name. Returns null when the bank isn't loaded.
		/// </summary>
		internal static AudioClipBundler GetAudioClipBundler(string bankName)
		{
			AudioClipBundler bundler = null;
			m_LoadedAudioBank.TryGetValue(bankName, out bundler);
			return bundler;
		}

		public static AudioSource PlayAudioEvent(string eventName)
		{
			var settings = m_NullSetting;
			bool found = false;
			// The first loaded bank containing the name wins. Keys are clip names, so the event
			// name is a clip name.
			foreach (var bundler in m_LoadedAudioBank.Values)
			{
				if(found = bundler.map.TryGetValue(eventName, out settings))
					break;
			}

			if(!found)
				return null;

			AudioSource source = null;
			if (m_AudioSourcePool.Count > 0)
			{
				source = m_AudioSourcePool.Dequeue();
			}
			else
			{
				// When the pool is empty, a new source is added and recorded in audioSources, so
				// later InitUnityAudio calls pool it too.
				source = m_Instance.gameObject.AddComponent<AudioSource>();
				m_Instance.audioSources.Add(source);
			}

			///BGM停止時setting.clipがロードされて残ってしまうため、
			///効果音も演出用BGMも同じコードで
			Action<AudioSource> cb = finished_source =>
			{
				// Runs when playback ends. SE and JINGLE data is unloaded; BGM and VOICE data
				// stays loaded. Clearing the clip stops name-based IsPlaying matches before the
				// source returns to the pool.
				if(settings.internalAudioType == AudioType.SE || settings.internalAudioType == AudioType.JINGLE)
					finished_source.clip.UnloadAudioData();

				finished_source.clip = null;
				finished_source.outputAudioMixerGroup = null;
				List<AudioSource> list = null;
				if (m_PlayingChannels.TryGetValue(settings.internalAudioType, out list))
				{
					list.Remove(source);
				}
				m_PlayingEvents.Remove(source);
				m_AudioSourcePool.Enqueue(finished_source);
			};

			settings.clip.LoadAudioData();
			source.clip = settings.clip;
			source.outputAudioMixerGroup = settings.targetGroup;
			source.volume = settings.startVolume;
			// Only BGM loops.
			source.loop = settings.internalAudioType == AudioType.BGM;
			m_PlayingChannels[settings.internalAudioType].Add(source);
			m_PlayingEvents.Add(source);
			source.Play();

			// The source returns to the pool and leaves the playing lists only through cb.
			new AudioPlayOperation(settings.internalAudioType, source, cb);

			return source;
		}

		public static void SetVolume(AudioType audioType, float volume)
		{
			// Out-of-range values are ignored. The stored value is kept while muted, so unmuting
			// restores it.
			if (volume < 0f || 1f < volume)
			{
				return;
			}
			m_VolumeSettings[audioType] = volume;
			if (!m_MuteSettings[audioType])
			{
				m_Mixer.SetFloat(m_VolumeParameterMap[audioType], volumeDB(m_VolumeSettings[audioType]));
			}
		}

		private static float volumeDB(float value)
		{
			// Example: 0.5 gives 20 × log10(0.5) ≈ -6.02 dB, 1 gives 0 dB, and 0 is clamped to
			// 0.0001, which gives -80 dB.
			var clampValue = Mathf.Clamp(value, 0.0001f, 1f);
			var ret = 20 * Mathf.Log10(clampValue);
			return Mathf.Clamp(ret, -80f, 0f);
		}

		public static void SetMute(AudioType audioType, bool mute)
		{
			m_MuteSettings[audioType] = mute;
			m_Mixer.SetFloat(m_VolumeParameterMap[audioType], volumeDB(mute ? 0f : m_VolumeSettings[audioType]));
		}

		public static CustomYieldInstruction StopAudioSourcesWithType(AudioType audioType)
		{
			List<AudioSource> playingSources;
			if (m_PlayingChannels.TryGetValue (audioType, out playingSources))
			{
				for(int i = 0, c = playingSources.Count; i < c; ++i)
					playingSources[i].Stop ();
			}

			// Completes once that type's list is empty, which happens as the finish callbacks
			// remove sources.
			return new WaitWhile(() => IsPlayingWithType(audioType));
		}

		public static bool IsPlayingWithType(AudioType audioType)
		{
			List<AudioSource> list;
			if (m_PlayingChannels.TryGetValue (audioType, out list))
			{
				return list.Count > 0;
			}
			return false;
		}

		public static bool IsPlaying(string eventName, out AudioSource source)
		{
			source = m_PlayingEvents.Find
			(
				playingEvent =>
					playingEvent.clip != null &&
					playingEvent.clip.name == eventName
			);

			return source != null;
		}

		public static bool IsPlaying(AudioSource source)
		{
			return m_PlayingEvents.Contains(source);
		}

		public static List<AudioSource> GetPlayingEventsWithType (AudioType audioType)
		{
			List<AudioSource> list = null;
			m_PlayingChannels.TryGetValue (audioType, out list);
			// Returns the internal list itself, not a copy, or null before Initialize.
			return list;
		}

		public static IEnumerator TearDown()
		{
			//全てのAudioSourceをstopさせる
			yield return AudioUtils.StopBGM();
			yield return AudioUtils.StopSE();
			yield return AudioUtils.StopVoice();
			yield return AudioUtils.StopJingle();

			AssetOperationManager.RemoveFinishedEventListener<AudioLoadBankOperation> (OnLoadBankOperationFinished);

			var unloadBankList = m_LoadedAudioBank.Select(data => data.Key).ToArray();
			foreach (var unloadBankName in unloadBankList)
			{
				// Forcing the count to 1 makes UnloadBank reach 0 and unload the bank regardless
				// of outstanding references.
				m_AudioClipBundlerReferencedCounts[unloadBankName] = 1;
				UnloadBank(unloadBankName);
			}
			// Clears the remaining bank and playback tables.
			m_LoadedAudioBank.Clear();
			m_AudioClipBundlerReferencedCounts.Clear();
			m_LoadedAudioBankErrors.Clear();
			m_PlayingChannels.Clear();
			m_PlayingEvents.Clear();

			// Clearing m_Mixer makes IsInitialized return false until Initialize runs again.
			m_Mixer = null;
			//Unloadが完全に行われるまで数フレーム待つ
			yield return null;
			yield return null;
			yield return null;

			//AudioMixerのアンロード
			AssetBundleManager.UnloadAssetBundle("audiounity/mixer", true);
			yield return STResources.UnloadUnusedAssets();

			GC.Collect();
			// The second collection reclaims objects whose finalizers ran after the first one.
			GC.WaitForPendingFinalizers();
			GC.Collect();

			//再びAudioSource生成
			m_Instance.InitUnityAudio();

			yield break;
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// AudioTypeとAudioMixerのParameter名のマップ
		/// </summary>
		private static readonly Dictionary<AudioType, string> m_VolumeParameterMap = new Dictionary<AudioType, string>()
		{
			{ AudioType.BGM, "bgm" },
			{ AudioType.JINGLE, "jingle" },
			{ AudioType.SE, "se" },
			{ AudioType.VOICE, "voice" },
		};

		/// <summary>
		/// AudioSouceのプール
		/// </summary>
		private static Queue<AudioSource> m_AudioSourcePool = new Queue<AudioSource>();

		/// <summary>
		/// BGM用のAudioSource
		/// </summary>
		private static AudioSource[] m_BgmSlot = new AudioSource[2];


		#endregion

		#region Internal Fields

		/// <summary>
		/// Maps short bank name to full asset path. m_DBankList holds the paths that contain
		/// "voice".
		/// </summary>
		internal static Dictionary<string, string> m_BankList = new Dictionary <string, string>();
		internal static Dictionary<string, string> m_DBankList = new Dictionary<string, string>();

		/// <summary>
		/// すでに読み込み済みのAudioClipBundlerを格納
		/// </summary>
		internal static Dictionary<string, AudioClipBundler> m_LoadedAudioBank = new Dictionary<string, AudioClipBundler> ();

		/// <summary>
		/// AudioClipBundlerの参照カウントの管理
		/// </summary>
		internal static Dictionary<string, int> m_AudioClipBundlerReferencedCounts = new Dictionary<string, int>();

		/// <summary>
		/// 最後にロードを行ったAudioClipBundler名に対応するエラー文
		/// </summary>
		internal static Dictionary<string, string> m_LoadedAudioBankErrors = new Dictionary<string, string>();

		/// <summary>
		/// Sources added by PlayAudioEvent and removed by their finish callback, grouped by type.
		/// </summary>
		internal static Dictionary<AudioType, List<AudioSource>> m_PlayingChannels = new Dictionary<AudioType, List<AudioSource>> ();
		internal static List<AudioSource> m_PlayingEvents = new List<AudioSource>();
		internal static Dictionary<AudioType, float> m_VolumeSettings = new Dictionary<AudioType, float>();
		internal static Dictionary<AudioType, bool> m_MuteSettings = new Dictionary<AudioType, bool>();

		/// <summary>
		/// A default value used only to initialize the out argument in PlayAudioEvent's lookup.
		/// </summary>
		private static AudioClipBundler.AudioSettings m_NullSetting = new AudioClipBundler.AudioSettings();

		[SerializeField] private List<AudioSource> audioSources;

		private static UnityEngine.Audio.AudioMixer m_Mixer;

		#endregion
	}
}
