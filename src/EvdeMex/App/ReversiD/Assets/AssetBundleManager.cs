/*
 * Loads and tracks Unity asset bundles, both embedded in StreamingAssets and downloaded from
 * manifest base URLs, with variant remapping and reference counting. Setup registers manifest
 * locations and embedded names, and the loaded manifests map each bundle name to the first
 * manifest that lists it. Load requests create a LoadedAssetBundle entry, queue an operation, and
 * keep at most four web requests in flight. OnDownloadOperationFinished fills the entry and then
 * starts its dependencies. GetLoadFinishedAssetBundle reports a bundle only once it and every
 * dependency have arrived, and UnloadAssetBundle releases references and unloads a bundle when its
 * count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EvdeMex.App.ReversiD.Cache;
using pumpkin.swf;
using UnityEngine;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Assets
{
	public class AssetBundleManager : MonoBehaviour
	{
		/// <summary>
		/// Streaming-assets folder for the current platform with a trailing slash; set only by
		/// InitializeForEmbedAssets, and embedded bundle URLs are this plus the bundle name.
		/// </summary>
		private static string m_EmbedBaseURL = string.Empty;
		/// <summary>
		/// Largest number of sent, unfinished web requests SendWaitingRequests allows before it
		/// stops sending queued ones.
		/// </summary>
		private static readonly int PARALLEL_WEB_REQUEST_COUNT = 4;
		internal static BuiltinResourceLoader m_ResourceLoader;

		/// <summary>
		/// Names that are read from StreamingAssets instead of the web; they have no manifest hash
		/// or dependencies here and count as cached.
		/// </summary>
		internal static HashSet<string> m_EmbedAssetBundleNames = new HashSet<string>();

		internal class AssetBundleManifestInfo
		{
			public string baseURL;

			public string manifestName;

			public AssetBundleManifest loadedManifest;
		}

		/// <summary>
		/// Manifest locations in registration order; Initialize passes their names and URLs in this
		/// order, which decides which manifest wins for a bundle listed twice.
		/// </summary>
		internal static List<AssetBundleManifestInfo> m_AssetBundleManifestInfos = new List<AssetBundleManifestInfo>();

		internal static Dictionary<string, AssetBundleManifestInfo> m_AssetBundleManifestMap = new Dictionary<string, AssetBundleManifestInfo>();

		/// <summary>
		/// Per-bundle value from SetExpirationDates, passed to each web download; bundles without
		/// an entry pass 0.
		/// </summary>
		internal static Dictionary<string, int> m_ExpirationDates = new Dictionary<string, int>();

		private static string[] m_ActiveVariants = new string[0];
		/// <summary>
		/// Maps a bundle name without variant suffix to the active variant that replaces it, so
		/// "ui/atlas" becomes "ui/atlas.hd" when "hd" is active.
		/// </summary>
		internal static Dictionary<string, string> m_VariantMap = new Dictionary<string, string>();

		internal class LoadedAssetBundle
		{
			public AssetBundle assetBundle;

			/// <summary>
			/// Starts at 1 for the request that created the entry; each later load of a bundle
			/// already present adds one, and each unload removes one.
			/// </summary>
			public int referencedCount;

			/// <summary>
			/// Set when the download failed; GetLoadFinishedAssetBundle then returns the entry even
			/// though assetBundle is null.
			/// </summary>
			public string error;

			public string[] dependencies;

			public LoadedAssetBundle()
			{
				referencedCount = 1;
			}
		}

		internal static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();

		/// <summary>
		/// Names whose download has not finished, in request order; SendWaitingRequests walks this
		/// order to pick the next request to send.
		/// </summary>
		internal static List<string> m_DownloadingBundles = new List<string>();

		private static UnityAction<AssetAsyncOperation> m_DownloadFinishedAction;

		/// <summary>
		/// Web operations that still exist, keyed by bundle name; removed when their download
		/// finishes.
		/// </summary>
		private static Dictionary<string, AssetBundleDownloadFromWebOperation> m_RequestingBundles = new Dictionary<string, AssetBundleDownloadFromWebOperation>();
		/// <summary>
		/// Default hash, which the manifest returns for a bundle it does not know.
		/// </summary>
		private static readonly Hash128 NOT_EXIST_VERSION = default(Hash128);

		private static void SetEmbedBaseURL()
		{
			m_EmbedBaseURL = Path.Combine(Application.streamingAssetsPath, Utility.GetPlatformName()) + "/";
		}

		/// <summary>
		/// With platform name P, registers baseURL absolutePath/P/ and manifest name P, or P-suffix
		/// when a suffix is given; an empty path registers nothing, and repeated calls add
		/// duplicates.
		/// </summary>
		public static void SetAssetBundleManifestInfo(string absolutePath, string nameSuffix)
		{
			if (!string.IsNullOrEmpty(absolutePath))
			{
				string platformName = Utility.GetPlatformName();
				AssetBundleManifestInfo assetBundleManifestInfo = new AssetBundleManifestInfo();
				assetBundleManifestInfo.baseURL = Path.Combine(absolutePath, platformName) + "/";
				assetBundleManifestInfo.manifestName = platformName + (string.IsNullOrEmpty(nameSuffix) ? string.Empty : "-" + nameSuffix);
				m_AssetBundleManifestInfos.Add(assetBundleManifestInfo);
			}
		}

		public static void ClearAssetBundleManifestInfo()
		{
			m_AssetBundleManifestInfos.Clear();
		}

		public static void SetEmbedAssetBundle(string assetBundleName)
		{
			m_EmbedAssetBundleNames.Add(assetBundleName);
		}

		public static string[] ActiveVariants
		{
			get
			{
				return m_ActiveVariants;
			}
			set
			{
				m_ActiveVariants = value;
			}
		}

		/// <summary>
		/// Splits at the last dot, so "ui/atlas.hd" gives key "ui/atlas" and variant "hd"; the
		/// mapping is stored only if that variant is in ActiveVariants, and names without a dot are
		/// ignored.
		/// </summary>
		public static void UpdateVariantMap(string assetBundleWithVariant)
		{
			int num = assetBundleWithVariant.LastIndexOf('.');
			if (num != -1)
			{
				string key = assetBundleWithVariant.Substring(0, num);
				string item = assetBundleWithVariant.Substring(num + 1, assetBundleWithVariant.Length - (num + 1));
				if (System.Array.IndexOf(m_ActiveVariants, item) != -1)
				{
					m_VariantMap[key] = item;
				}
			}
		}

		/// <summary>
		/// Attaches the loaded manifest to the first registered info with this name; unknown names
		/// are ignored.
		/// </summary>
		public static void SetAssetBundleManifest(string manifestName, AssetBundleManifest manifest)
		{
			AssetBundleManifestInfo assetBundleManifestInfo = m_AssetBundleManifestInfos.Find((AssetBundleManifestInfo mInfo) => mInfo.manifestName == manifestName);
			if (assetBundleManifestInfo != null)
			{
				assetBundleManifestInfo.loadedManifest = manifest;
			}
		}

		/// <summary>
		/// Only fills names not yet mapped, so a bundle listed by several manifests stays with the
		/// one processed first; nothing happens until SetAssetBundleManifest has attached the
		/// manifest.
		/// </summary>
		public static void UpdateManifestMap(string manifestName)
		{
			AssetBundleManifestInfo assetBundleManifestInfo = m_AssetBundleManifestInfos.Find((AssetBundleManifestInfo mInfo) => mInfo.manifestName == manifestName);
			if (assetBundleManifestInfo != null && assetBundleManifestInfo.loadedManifest != null)
			{
				string[] allAssetBundles = assetBundleManifestInfo.loadedManifest.GetAllAssetBundles();
				foreach (string key in allAssetBundles)
				{
					if (!m_AssetBundleManifestMap.ContainsKey(key))
					{
						m_AssetBundleManifestMap[key] = assetBundleManifestInfo;
					}
				}
			}
		}

		/// <summary>
		/// A null return with null error means the bundle is not loaded yet; a null bundle with an
		/// error means it failed.
		/// </summary>
		public static AssetBundle GetLoadFinishedAssetBundle(string assetBundleName, out string error, bool addResource = false)
		{
			LoadedAssetBundle loadFinishedAssetBundle = GetLoadFinishedAssetBundle(assetBundleName, addResource);
			if (loadFinishedAssetBundle == null)
			{
				error = null;
				return null;
			}
			error = loadFinishedAssetBundle.error;
			return loadFinishedAssetBundle.assetBundle;
		}

		/// <summary>
		/// Returns null while the bundle or any dependency is still loading or missing. A failed
		/// dependency does not block the result. With addResource the bundle is added to the SWF
		/// resource loader once, which needs InitializeForEmbedAssets to have run.
		/// </summary>
		private static LoadedAssetBundle GetLoadFinishedAssetBundle(string assetBundleName, bool addResource = false)
		{
			LoadedAssetBundle value;
			m_LoadedAssetBundles.TryGetValue(assetBundleName, out value);
			if (value == null)
			{
				return null;
			}
			if (value.error != null)
			{
				return value;
			}
			if (value.assetBundle == null)
			{
				return null;
			}
			if (value.dependencies != null)
			{
				for (int i = 0; i < value.dependencies.Length; i++)
				{
					if (!m_LoadedAssetBundles.TryGetValue(value.dependencies[i], out var value2))
					{
						return null;
					}
					if (value2.error != null)
					{
						continue;
					}
					if (value2.assetBundle == null)
					{
						return null;
					}
				}
			}
			if (addResource && !m_ResourceLoader.bundles.Contains(value.assetBundle))
			{
				m_ResourceLoader.addAssetBundle(value.assetBundle);
			}
			return value;
		}

		public static bool IsVersionCached(string assetBundleName, out string version)
		{
			AssetBundleManifestInfo manifestInfo;
			return IsVersionCached(assetBundleName, out version, out manifestInfo);
		}

		/// <summary>
		/// Embedded bundles return true with a null version. Manifest bundles return the cache
		/// result for their hash string. A default hash or a name in no manifest returns false with
		/// a null version, which callers use to tell unknown bundles from uncached ones.
		/// </summary>
		private static bool IsVersionCached(string assetBundleName, out string version, out AssetBundleManifestInfo manifestInfo)
		{
			version = null;
			manifestInfo = null;
			bool result = false;
			if (m_EmbedAssetBundleNames.Contains(assetBundleName))
			{
				result = true;
			}
			else if (m_AssetBundleManifestMap.TryGetValue(assetBundleName, out manifestInfo))
			{
				Hash128 assetBundleHash = manifestInfo.loadedManifest.GetAssetBundleHash(assetBundleName);
				if (assetBundleHash == NOT_EXIST_VERSION)
				{
					result = false;
				}
				else
				{
					version = assetBundleHash.ToString();
					result = AssetBundleCacheManager.IsVersionCached(assetBundleName, version);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null instead of an empty array for embedded, unknown or dependency-free bundles;
		/// each dependency name is passed through the active variant map.
		/// </summary>
		public static string[] GetAllDependencies(string assetBundleName)
		{
			if (m_EmbedAssetBundleNames.Contains(assetBundleName))
			{
				return null;
			}
			AssetBundleManifestInfo value;
			m_AssetBundleManifestMap.TryGetValue(assetBundleName, out value);
			if (value == null || value.loadedManifest == null)
			{
				return null;
			}
			string[] allDependencies = value.loadedManifest.GetAllDependencies(assetBundleName);
			if (allDependencies == null || allDependencies.Length == 0)
			{
				return null;
			}
			for (int i = 0; i < allDependencies.Length; i++)
			{
				allDependencies[i] = RemapVariantName(allDependencies[i]);
			}
			return allDependencies;
		}

		public static IEnumerable<string> GetAllAssetBundleNames()
		{
			foreach (string result in m_AssetBundleManifestMap.Keys)
			{
				yield return result;
			}
		}

		/// <summary>
		/// Must run before embedded loads and before any download can complete into an entry, since
		/// it sets the embedded base URL and resource loader and registers the listener that fills
		/// LoadedAssetBundle entries.
		/// </summary>
		public static AssetBundleLoadEmbedSettingsOperation InitializeForEmbedAssets()
		{
			SetEmbedBaseURL();
			m_ResourceLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;
			AssetOperationManager.AddFinishedEventListener<AssetBundleDownloadOperation>(OnDownloadOperationFinished);
			string url = m_EmbedBaseURL + "embedsettings.txt";
			return new AssetBundleLoadEmbedSettingsOperation(url);
		}

		/// <summary>
		/// Clears the bundle-to-manifest map so the returned operation can rebuild it from the
		/// currently registered manifests; manifestVersion is forwarded unchanged.
		/// </summary>
		public static AssetBundleLoadManifestsOperation Initialize(string manifestVersion = null)
		{
			m_AssetBundleManifestMap.Clear();
			List<string> list = new List<string>();
			List<string> list2 = new List<string>();
			for (int i = 0; i < m_AssetBundleManifestInfos.Count; i++)
			{
				list.Add(m_AssetBundleManifestInfos[i].manifestName);
				list2.Add(m_AssetBundleManifestInfos[i].baseURL);
			}
			return new AssetBundleLoadManifestsOperation(list, list2, manifestVersion);
		}

		/// <summary>
		/// Starts the settings bundle download first so the returned operation can read it once it
		/// arrives.
		/// </summary>
		public static AssetAsyncOperation InitializeExpirationSettings()
		{
			string assetBundleName = "expirationsettings";
			LoadAssetBundleInternal(assetBundleName);
			return new AssetBundleLoadExpirationSettingsOperation(assetBundleName);
		}

		/// <summary>
		/// Each bundle takes the dates of the first requirement set it matches, and later sets are
		/// not tried. Bundles that match none keep any earlier value. Keys are array references, so
		/// two settings share an entry only if they use the same array.
		/// </summary>
		public static void SetExpirationDates(ExpirationSetting[] expirationSettings)
		{
			if (expirationSettings != null && expirationSettings.Length != 0)
			{
				Dictionary<string[], int> dictionary = new Dictionary<string[], int>();
				ExpirationSetting[] array = expirationSettings;
				foreach (ExpirationSetting expirationSetting in array)
				{
					dictionary[expirationSetting.directoryRequirements] = expirationSetting.dates;
				}
				string error;
				foreach (string assetBundleName in GetAllAssetBundleNames())
				{
					foreach (string[] directoryRequirements in dictionary.Keys)
					{
						if (AssetBundleUtils.IsMatchingName(assetBundleName, out error, null, directoryRequirements))
						{
							m_ExpirationDates[assetBundleName] = dictionary[directoryRequirements];
							break;
						}
					}
				}
			}
		}

		public static void LoadAssetBundleWithoutManifest(string assetBundleName, string url, string version)
		{
			LoadAssetBundleInternal(assetBundleName, url, version);
		}

		/// <summary>
		/// Dependencies are recorded only when a new entry was created; if the bundle was already
		/// loaded only its count rises and its stored dependencies stay as they were.
		/// </summary>
		private static void LoadAssetBundleWithDependencies(string assetBundleName)
		{
			LoadedAssetBundle loadedAssetBundle = LoadAssetBundleInternal(assetBundleName);
			if (loadedAssetBundle != null)
			{
				loadedAssetBundle.dependencies = GetAllDependencies(assetBundleName);
			}
		}

		/// <summary>
		/// Returns null when a non-failed entry already exists and only bumps its count; a failed
		/// entry is replaced, which retries the load. Without an explicit URL and version, both
		/// come from the manifest lookup, and a bundle in no manifest gets a URL of just its name
		/// and a null version.
		/// </summary>
		private static LoadedAssetBundle LoadAssetBundleInternal(string assetBundleName, string url = null, string version = null)
		{
			LoadedAssetBundle value;
			if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out value) && value.error == null)
			{
				value.referencedCount++;
				return null;
			}
			value = new LoadedAssetBundle();
			m_LoadedAssetBundles[assetBundleName] = value;
			m_DownloadingBundles.Add(assetBundleName);
			if (m_EmbedAssetBundleNames.Contains(assetBundleName))
			{
				url = m_EmbedBaseURL + assetBundleName;
				WWW www = new WWW(url);
				new AssetBundleDowloadFromStreamingAssetsOperation(assetBundleName, www);
			}
			else
			{
				if (url == null && version == null)
				{
					AssetBundleManifestInfo manifestInfo;
					IsVersionCached(assetBundleName, out version, out manifestInfo);
					if (manifestInfo != null)
					{
						url = manifestInfo.baseURL;
					}
					Debug.Log(url + "|" + assetBundleName);
				}
				url = (url ?? string.Empty) + assetBundleName;
				int value2 = 0;
				m_ExpirationDates.TryGetValue(assetBundleName, out value2);
				AssetBundleDownloadFromWebOperation assetBundleDownloadFromWebOperation = new AssetBundleDownloadFromWebOperation(assetBundleName, url, version, value2, false);
				// Only operations that need a real web request are queued; the rest are left to
				// complete without the throttle.
				if (assetBundleDownloadFromWebOperation.hasWebRequest)
				{
					m_RequestingBundles[assetBundleName] = assetBundleDownloadFromWebOperation;
					SendWaitingRequests();
				}
			}
			return value;
		}

		/// <summary>
		/// Sends at most one request per call, the earliest waiting one in m_DownloadingBundles
		/// order, and only while fewer than four are sent. Example: 3 sent and 2 waiting sends the
		/// first waiting one. Each finished download calls this again, so the queue drains one by
		/// one.
		/// </summary>
		private static void SendWaitingRequests()
		{
			int num = 0;
			AssetBundleDownloadFromWebOperation assetBundleDownloadFromWebOperation = null;
			AssetBundleDownloadFromWebOperation assetBundleDownloadFromWebOperation2 = null;
			for (int i = 0; i < m_DownloadingBundles.Count; i++)
			{
				if (!m_RequestingBundles.TryGetValue(m_DownloadingBundles[i], out assetBundleDownloadFromWebOperation))
				{
					continue;
				}
				if (assetBundleDownloadFromWebOperation.isSended)
				{
					num++;
				}
				else if (assetBundleDownloadFromWebOperation2 == null)
				{
					assetBundleDownloadFromWebOperation2 = assetBundleDownloadFromWebOperation;
				}
			}
			if (num < PARALLEL_WEB_REQUEST_COUNT && assetBundleDownloadFromWebOperation2 != null)
			{
				assetBundleDownloadFromWebOperation2.Send();
			}
		}

		public static void AbortAllWebRequests()
		{
			foreach (AssetBundleDownloadFromWebOperation value in m_RequestingBundles.Values)
			{
				value.Abort();
			}
		}

		internal static string RemapVariantName(string assetBundleName)
		{
			string value;
			return (!m_VariantMap.TryGetValue(assetBundleName, out value)) ? assetBundleName : (assetBundleName + "." + value);
		}

		/// <summary>
		/// "skill/l" and "skill/s" are never released here, and a bundle still loading cannot be
		/// unloaded, because the lookup returns null for it.
		/// </summary>
		private static LoadedAssetBundle UnloadAssetBundleInternal(string assetBundleName, bool forced)
		{
			if (assetBundleName == "skill/l" || assetBundleName == "skill/s")
			{
				return null;
			}
			LoadedAssetBundle loadFinishedAssetBundle = GetLoadFinishedAssetBundle(assetBundleName);
			if (loadFinishedAssetBundle == null)
			{
				return null;
			}
			// Forced drops the count straight to 0; otherwise it goes down by one and never below
			// 0.
			loadFinishedAssetBundle.referencedCount = ((!forced) ? Mathf.Max(0, loadFinishedAssetBundle.referencedCount -= 1) : 0);
			if (loadFinishedAssetBundle.referencedCount == 0)
			{
				if (loadFinishedAssetBundle.assetBundle != null)
				{
					if (m_ResourceLoader.bundles.Contains(loadFinishedAssetBundle.assetBundle))
					{
						m_ResourceLoader.removeAssetBundle(loadFinishedAssetBundle.assetBundle);
					}
					// Unload(false) frees the bundle data but leaves assets already loaded from it
					// alive.
					loadFinishedAssetBundle.assetBundle.Unload(false);
				}
				m_LoadedAssetBundles.Remove(assetBundleName);
				return loadFinishedAssetBundle;
			}
			return null;
		}

		/// <summary>
		/// Dependencies lose one reference only if the main bundle was actually removed; forced
		/// applies to the main bundle alone.
		/// </summary>
		public static void UnloadAssetBundle(string assetBundleName, bool forced = false)
		{
			assetBundleName = RemapVariantName(assetBundleName);
			LoadedAssetBundle loadedAssetBundle = UnloadAssetBundleInternal(assetBundleName, forced);
			if (loadedAssetBundle != null && loadedAssetBundle.dependencies != null)
			{
				for (int i = 0; i < loadedAssetBundle.dependencies.Length; i++)
				{
					UnloadAssetBundleInternal(loadedAssetBundle.dependencies[i], false);
				}
			}
		}

		/// <summary>
		/// On success, the dependencies recorded for the entry are loaded only now, after their
		/// owner arrives. On failure the dependencies are cleared, so they are neither waited on
		/// nor released later. In every case the name leaves both queues and the next waiting
		/// request is sent.
		/// </summary>
		private static void OnDownloadOperationFinished(AssetAsyncOperation operation)
		{
			AssetBundleDownloadOperation assetBundleDownloadOperation = operation as AssetBundleDownloadOperation;
			m_LoadedAssetBundles.TryGetValue(assetBundleDownloadOperation.assetBundleName, out var value);
			if (value != null)
			{
				if (assetBundleDownloadOperation.error == null)
				{
					value.assetBundle = assetBundleDownloadOperation.assetBundle;
					if (value.dependencies != null)
					{
						for (int i = 0; i < value.dependencies.Length; i++)
						{
							LoadAssetBundleInternal(value.dependencies[i]);
						}
					}
				}
				else
				{
					value.error = string.Format("Failed downloading bundle {0} from {1}: {2}", assetBundleDownloadOperation.assetBundleName, assetBundleDownloadOperation.sourceURL, assetBundleDownloadOperation.error);
					value.dependencies = null;
				}
			}
			m_DownloadingBundles.Remove(assetBundleDownloadOperation.assetBundleName);
			m_RequestingBundles.Remove(assetBundleDownloadOperation.assetBundleName);
			SendWaitingRequests();
		}

		/// <summary>
		/// The name is lowercased and remapped before loading, and each call adds a reference that
		/// a later UnloadAssetBundle must release.
		/// </summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type, LoadAssetType loadType = LoadAssetType.Asset, bool autoUnload = false, bool collectDependencies = true)
		{
			assetBundleName = assetBundleName.ToLowerInvariant();
			assetBundleName = RemapVariantName(assetBundleName);
			if (collectDependencies)
			{
				LoadAssetBundleWithDependencies(assetBundleName);
			}
			else
			{
				LoadAssetBundleInternal(assetBundleName);
			}
			return new AssetBundleLoadAssetOperation(assetBundleName, assetName, type, loadType, autoUnload);
		}

		public static AssetBundleSearchAssetOperation SearchAssetAsync(string assetBundleName, string assetName, bool autoUnload = false, bool collectDependencies = true)
		{
			assetBundleName = assetBundleName.ToLowerInvariant();
			assetBundleName = RemapVariantName(assetBundleName);
			if (collectDependencies)
			{
				LoadAssetBundleWithDependencies(assetBundleName);
			}
			else
			{
				LoadAssetBundleInternal(assetBundleName);
			}
			return new AssetBundleSearchAssetOperation(assetBundleName, assetName, autoUnload);
		}
	}
}
