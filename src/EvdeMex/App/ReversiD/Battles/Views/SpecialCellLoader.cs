/*
 * Loads one special-cell asset for each BattleExternalResource value except NONE into a static
 * cache and hands out copies on request. InitializeExternalResources must finish before
 * Instantiate is used. ClearAll drops the cache and unloads the bundles.
 */
using EvdeMex.App.ReversiD.Assets;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public static class SpecialCellLoader
	{
		private static Dictionary<BattleExternalResource, UnityEngine.Object> externalCache;

		public static IEnumerator InitializeExternalResources()
		{
			var externalIds = Enum.GetValues(typeof(BattleExternalResource));
			externalCache = new Dictionary<BattleExternalResource, UnityEngine.Object>();
			foreach (BattleExternalResource id in externalIds)
			{
				if (id == BattleExternalResource.NONE)
				{
					continue;
				}
				var ao = AssetBundleUtils.LoadSpecialCell(id.ToString());
				// Each load is yielded, so assets load one after another and each is cached once
				// ready.
				yield return ao;
				externalCache[id] = ao.GetAsset<UnityEngine.Object>();
			}

			// エディタでは shader がズレて表示されてしまうので
			// エディタのみ shader を入れ直すように修正
			var go = externalCache[BattleExternalResource.Cell_BLACKONLY] as GameObject;
			AssetBundleUtils.ResetShaderInEditor(go, true);
			go = externalCache[BattleExternalResource.Cell_QUESTION] as GameObject;
			AssetBundleUtils.ResetShaderInEditor(go, true);
		}

		public static void ClearAll()
		{
			externalCache = null;
			AssetBundleUtils.UnloadSpecialCell();
		}

		public static T Instantiate<T>(BattleExternalResource assetId) where T : UnityEngine.Object
		{
			// NONE yields null rather than a cache lookup.
			if (assetId == BattleExternalResource.NONE)
			{
				return null;
			}
			// Hands out a fresh copy, so the cached asset itself is not changed.
			return UnityEngine.Object.Instantiate(externalCache[assetId] as T);
		}
	}
}
