/*
 * Decides whether the app must download new asset bundles, then hands that yes or no to the
 * caller's callback. It fetches the server's asset timestamps and compares them with the stored
 * static data. If the static data is newer on the server, it re-downloads it and refreshes the
 * board JSON. It then compares bundle version and card timestamp against values saved just before
 * the download. The steps run one at a time in a single coroutine, held in mTask.
 */
using System;
using SimpleJSON;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
	public static class AssetLastModifiedHelper
	{
		/// <summary>
		/// Stored when a field is missing or the request fails; Check treats a zero asset timestamp
		/// as nothing to update.
		/// </summary>
		private const double ERROR_VALUE = 0;
		private static double mAssetLastModified;
		private static double mCardAssetLastModified;
		private static double mPrevCardAssetLastModified;
		private static string mPrevAssetBundleVersion;
		private static Routine mTask;
		private static Action<bool> mResultCallback;

		public static void Check(Action<bool> resultCallback)
		{
			if (!FirstPlayHelper.Completed)
			{
				resultCallback(false);
				return;
			}

			// While a check is running, a second call is ignored and its callback is never
			// invoked.
			if (mTask != null)
			{
				return;
			}
			mResultCallback = resultCallback;

			mTask = Routine.Serial
			(
				RetrieveAssetUpdate(),
				Routine.Func(()=>
				{
					// Result stops mTask, so answering false here skips the static data and board
					// downloads.
					if (mAssetLastModified == 0)
					{
						Result(false);
					}
					else if (!RequiredStaticDataUpdate)
					{
						Result(false);
					}
				}),
				UpdateStaticData(),
				UpdateBoardJSONIfRequired(),
				Routine.Func(()=>{
					bool requireAssetBundleDownload = RequiredAssetBundleDownload;

					Result(requireAssetBundleDownload);
				})
			);

			UnityUtils.StartCoroutine(mTask);
		}

		private static void Result(bool requiredUpdate)
		{
			StopTask();
			if (mResultCallback != null)
			{
				mResultCallback(requiredUpdate);
			}
			mResultCallback = null;
		}

		private static void StopTask()
		{
			UnityUtils.StopCoroutine(mTask);
			mTask = null;
		}

		private static System.Collections.IEnumerator RetrieveAssetUpdate()
		{
			bool retrieving = true;
			GetAssetUpdateAPICache apiCache = null;

			apiCache = new GetAssetUpdateAPICache();
			apiCache.Retrieve((JSONNode node) =>
			{
				mAssetLastModified = AppModel.ParseJSONValue<double>(node, "asset_last_modified", ERROR_VALUE);
				mCardAssetLastModified = AppModel.ParseJSONValue<double>(node, "card_asset_last_modified", ERROR_VALUE);
				retrieving = false;
			},
			(APIError apiError) =>
			{
				mAssetLastModified = ERROR_VALUE;
				mCardAssetLastModified = ERROR_VALUE;
				retrieving = false;
			});

			while (retrieving)
			{
				yield return null;
			}
		}

		private static System.Collections.IEnumerator UpdateStaticData()
		{
			// The old values are saved before re-downloading, so RequiredAssetBundleDownload can
			// compare the new static data with them.
			APICacheTable.Unset("GET_ASSET_UPDATE");
			mPrevAssetBundleVersion = StaticData.Instance.AssetBundleVersion;
			mPrevCardAssetLastModified = StaticData.Instance.CardAssetLastModified;

			bool retrieving = true;
			GetStaticDataAPI api = null;

			api = new GetStaticDataAPI();
			api.RegisterCallback
			(
				(AppAPI sender, JSONNode node) =>
				{
					StaticData.Instance.RegisterStaticData(node);
					retrieving = false;
				},
				(AppAPI sender, APIError apiError) =>
				{
					// A failure only ends the wait, and the static data keeps its previous
					// contents.
					retrieving = false;
				}
			);
			api.Send();

			while (retrieving)
			{
				yield return null;
			}
		}

		private static System.Collections.IEnumerator UpdateBoardJSONIfRequired()
		{
			bool waiting = true;

			BattleBoardJSON.RetrieveJSONIfRequired((string error) =>
			{
				waiting = false;
			});

			while (waiting)
			{
				yield return null;
			}
		}

		private static bool RequiredStaticDataUpdate
		{
			get
			{
				// For example, server 1500 against stored 1400 gives true, while equal values give
				// false.
				return mAssetLastModified > StaticData.Instance.AssetLastModified;
			}
		}

		private static bool RequiredAssetBundleDownload
		{
			get
			{
				// True if the bundle version string changed or the card timestamp advanced, for
				// example 1200 against a previous 1100.
				return StaticData.Instance.AssetBundleVersion != mPrevAssetBundleVersion || mCardAssetLastModified > mPrevCardAssetLastModified;
			}
		}
	}
}
