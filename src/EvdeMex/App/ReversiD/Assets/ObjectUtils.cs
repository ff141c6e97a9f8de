/*
 * Runs a coroutine that preloads bundles and audio banks, either the fixed set for the opening or
 * a full set built from the card asset ids and filtered bundle names. Bundles that are already
 * cached are skipped. The gathered names are downloaded by one AssetBundleSearchAssetsOperation,
 * and the sound banks load only if that succeeds. Unused assets are then unloaded. Progress is
 * reported capped at 0.99 while waiting and set to 1 only on success, or else the failure callback
 * receives the error. The preloading flag stops a second run from starting while one is active.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Cache;
using UnityEngine;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Assets
{
	public class PreloadProgressEvent : UnityEvent<float>
	{
	}

	public static class AssetBundlePreloader
	{
		private static readonly AudioBankType[] m_OpeningGlobalBanks = new AudioBankType[3]
		{
			AudioBankType.EMBED_GLOBAL,
			AudioBankType.EMBED_BGM,
			AudioBankType.EMBED_OPENING
		};

		private static readonly string[] m_OpeningPreloadBattleVoiceIds = new string[3]
		{
			"g807b",
			"d804b",
			"d805b"
		};

		private static readonly string[][] m_OpeningPreloadSwfs = new string[20][]
		{
			LinkageSWF.COMMON_SKILL_ICON,
			LinkageSWF.COMMON_NUMBER,
			LinkageSWF.COMMON_ICON,
			LinkageSWF.COMMON_SKILL,
			LinkageSWF.CARD_DETAIL,
			LinkageSWF.CARD_DETAIL_BG,
			LinkageSWF.BATTLE_EFFECT,
			LinkageSWF.BATTLE_RESULT,
			LinkageSWF.BATTLE_UI_COMMON,
			LinkageSWF.BATTLE_UI,
			LinkageSWF.BATTLE_ENEMY_UI,
			LinkageSWF.BATTLE_HP_BAR,
			LinkageSWF.BATTLE_PLAYER_UI,
			LinkageSWF.BATTLE_PROGRESS,
			LinkageSWF.BATTLE_FIRSTPLAY,
			LinkageSWF.BATTLE_FIRSTPLAY_MOV,
			LinkageSWF.BATTLE_PVP_START,
			LinkageSWF.TRIBE_TEST,
			LinkageSWF.INTRO,
			LinkageSWF.INTRO_TEXT
		};

		private static readonly Dictionary<string, string[]> m_OpeningPreloadCharas = new Dictionary<string, string[]>
		{
			{
				"boss",
				new string[2] { "g809b", "e807b" }
			},
			{
				"piece",
				new string[5] { "g809b", "e807b", "g815b", "d502b", "e512b" }
			},
			{
				"512",
				new string[5] { "g809b", "e807b", "g807b", "d804b", "d805b" }
			}
		};

		private static readonly List<string> m_OpeningPreloadSkillIds = new List<string>
		{
			"DMG_SC6_2",
			"DMG_SC6_3",
			"BF_SC5_3",
			"BF_SC6_2",
			"BF_SC4_1"
		};

		/// <summary>
		/// Directory requirement sets passed to AssetBundleUtils.GetFilteredAssetBundleNames to
		/// choose the bundles PreloadAll adds.
		/// </summary>
		private static readonly string[][] m_PreloadBundleRequirements = new string[11][]
		{
			new string[1] { "battlegameboard" },
			new string[1] { "battletop" },
			new string[1] { "ugui" },
			new string[1] { "evitem" },
			new string[2] { "swf", "battle" },
			new string[2] { "swf", "common" },
			new string[2] { "swf", "main" },
			new string[1] { "tips" },
			new string[1] { "battleparticle" },
			new string[1] { "gacha" },
			new string[1] { "stage" }
		};

		private static readonly AudioBankType[] m_PreloadBanks = new AudioBankType[9]
		{
			AudioBankType.GLOBAL,
			AudioBankType.BGM,
			AudioBankType.MAIN_POWERUP,
			AudioBankType.MAIN_EVOLUTION,
			AudioBankType.MAIN_GACHA,
			AudioBankType.BATTLE_BEGIN,
			AudioBankType.BATTLE_MAIN,
			AudioBankType.BATTLE_END,
			AudioBankType.MAIN_BATTLE
		};

		/// <summary>
		/// Banks loaded by name after PreloadAll's bundle download succeeds.
		/// </summary>
		private static readonly AudioBankType[] m_GlobalBanks = new AudioBankType[5]
		{
			AudioBankType.EMBED_GLOBAL,
			AudioBankType.GLOBAL,
			AudioBankType.EMBED_BGM,
			AudioBankType.BGM,
			AudioBankType.MAIN_BATTLE
		};

		public static bool preloading { get; private set; }

		/// <summary>
		/// Returns null instead of an enumerator while a preload is running, so callers must handle
		/// null.
		/// </summary>
		public static IEnumerator Preload(bool isOpening, System.Action<float> progressCallback = null, System.Action<string, CacheErrorType> failureCallback = null)
		{
			if (preloading)
			{
				return null;
			}
			return (!isOpening) ? PreloadAll(progressCallback, failureCallback) : PreloadOpening(progressCallback, failureCallback);
		}

		private static IEnumerator PreloadOpening(System.Action<float> progressCallback, System.Action<string, CacheErrorType> failureCallback)
		{
			preloading = true;
			AssetAsyncOperation request = null;
			List<string> assetBundleNames = new List<string>();
			for (int j = 0; j < m_OpeningPreloadBattleVoiceIds.Length; j++)
			{
				// Bank names are built as voice id, "_", then the BATTLE dynamic bank type.
				string bankName = m_OpeningPreloadBattleVoiceIds[j] + "_" + AudioDynamicBankType.BATTLE;
				MergeAudioAssetBundleNames(assetBundleNames, bankName);
			}
			for (int k = 0; k < m_OpeningPreloadSwfs.Length; k++)
			{
				assetBundleNames.Add(LinkageSWF.GetSwfBundleName(m_OpeningPreloadSwfs[k]));
			}
			foreach (string category in m_OpeningPreloadCharas.Keys)
			{
				string[] array = m_OpeningPreloadCharas[category];
				foreach (string charaId in array)
				{
					// Builds names of the form chara/<category>/<id>, for example
					// "chara/boss/g809b".
					assetBundleNames.Add("chara/" + category + "/" + charaId);
				}
			}
			assetBundleNames.Add("skill/l");
			assetBundleNames.Add("skill/s");
			assetBundleNames.Add("battleparticle/battleparticle");
			assetBundleNames.Add("battlegameboard/atlases");
			request = new AssetBundleSearchAssetsOperation(assetBundleNames, true, false);
			while (request.keepWaiting)
			{
				yield return null;
				if (progressCallback != null)
				{
					progressCallback(Mathf.Min(request.progress, 0.99f));
				}
			}
			// Banks load only after a successful download; request then refers to the bank
			// operation, so the error check below covers whichever step ran last.
			if (request.error == null)
			{
				request = AudioUtils.LoadBanks(m_OpeningGlobalBanks);
				yield return request;
			}
			// Runs on both success and failure, before preloading is cleared.
			yield return STResources.UnloadUnusedAssets();
			preloading = false;
			if (request.error != null)
			{
				if (failureCallback != null)
				{
					failureCallback(request.error, CacheErrorType.NONE);
				}
			}
			else if (progressCallback != null)
			{
				progressCallback(1f);
			}
		}

		private static IEnumerator PreloadAll(System.Action<float> progressCallback, System.Action<string, CacheErrorType> failureCallback)
		{
			preloading = true;
			AssetAsyncOperation request = null;
			request = new LoadCardAssetIdsOperation();
			while (request.keepWaiting)
			{
				yield return null;
			}
			if (request.error == null)
			{
				List<string> assetBundleNames = new List<string>();
				for (int l = 0; l < m_PreloadBanks.Length; l++)
				{
					string bankName = m_PreloadBanks[l].ToString();
					MergeAudioAssetBundleNames(assetBundleNames, bankName);
				}
				List<string> globalBankNames = new List<string>();
				for (int k = 0; k < m_GlobalBanks.Length; k++)
				{
					globalBankNames.Add(m_GlobalBanks[k].ToString());
				}
				LoadCardAssetIdsOperation cardAssetIdReq = request as LoadCardAssetIdsOperation;
				foreach (string assetId in cardAssetIdReq.assetIds)
				{
					// Skips bundles that are cached and also those unknown to every manifest,
					// where the version comes back null.
					string charaBundleName = AssetBundleManager.RemapVariantName("chara/piece/" + assetId);
					if (AssetBundleManager.IsVersionCached(charaBundleName, out var charaVersion) || charaVersion == null)
					{
						continue;
					}
					assetBundleNames.Add(charaBundleName);
				}
				// Uses the first active variant, so ActiveVariants must have at least one entry
				// here.
				string[] filteredAssetBundleNames = AssetBundleUtils.GetFilteredAssetBundleNames(false, AssetBundleManager.ActiveVariants[0], m_PreloadBundleRequirements);
				foreach (string filteredBundleName in filteredAssetBundleNames)
				{
					// Filtered names already in the list or already cached are not added again.
					if (!assetBundleNames.Contains(filteredBundleName))
					{
						if (!AssetBundleManager.IsVersionCached(filteredBundleName, out var filteredVersion))
						{
							assetBundleNames.Add(filteredBundleName);
						}
					}
				}
				assetBundleNames.Add("skill/l");
				assetBundleNames.Add("skill/s");
				request = new AssetBundleSearchAssetsOperation(assetBundleNames, true, false);
				while (request.keepWaiting)
				{
					yield return null;
					if (progressCallback != null)
					{
						progressCallback(Mathf.Min(request.progress, 0.99f));
					}
				}
				if (request.error == null)
				{
					request = AudioUtils.LoadBanks(globalBankNames.ToArray());
					yield return request;
				}
			}
			yield return STResources.UnloadUnusedAssets();
			preloading = false;
			if (request.error != null)
			{
				if (failureCallback != null)
				{
					failureCallback(request.error, CacheErrorType.NONE);
				}
			}
			else if (progressCallback != null)
			{
				progressCallback(1f);
			}
		}

		/// <summary>
		/// Maps the lowercased bank name to its bundle and lists that bundle and each dependency
		/// that is not cached. Dependencies are checked even when the bank bundle itself is cached,
		/// and an empty mapping adds nothing.
		/// </summary>
		private static void MergeAudioAssetBundleNames(List<string> assetBundleNames, string bankName)
		{
			bankName = bankName.ToLowerInvariant();
			string version;
			string assetBundleNameFromBankName = AudioManager.GetAssetBundleNameFromBankName(bankName);
			if (string.IsNullOrEmpty(assetBundleNameFromBankName))
			{
				return;
			}
			if (!AssetBundleManager.IsVersionCached(assetBundleNameFromBankName, out version))
			{
				assetBundleNames.Add(assetBundleNameFromBankName);
			}
			string[] allDependencies = AssetBundleManager.GetAllDependencies(assetBundleNameFromBankName);
			if (allDependencies == null)
			{
				return;
			}
			for (int i = 0; i < allDependencies.Length; i++)
			{
				if (!AssetBundleManager.IsVersionCached(allDependencies[i], out version))
				{
					assetBundleNames.Add(allDependencies[i]);
				}
			}
		}
	}
}
