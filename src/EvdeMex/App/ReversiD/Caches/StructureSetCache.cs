/*
 * Tracks which distributed pack lists and individual packs the user has seen, storing timestamps
 * as strings in two UserCache groups and comparing them with current data. Writes go through
 * UserCache.Add, which only marks the cache dirty, so nothing reaches disk until UserCache.Save
 * runs.
 */
using System.Linq;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches {
	public static class StructureSetCache {
		public static readonly string GROUP_STRUCTURE_SET = "structure_set";
		public static readonly string GROUP_STRUCTURE_PACK_READ = "structure_pack_read";

		public static readonly string LATEST_TIME = "latest_time";

		/// <summary>
		/// 配布物一覧に未読物が含まれるかを判定する。
		/// </summary>
		/// <returns>未読が存在する場合は<c>true</c>、それ以外は<c>false</c>。</returns>
		/// <param name="now">デバイス上の現在時刻。</param>
		/// <param name="structureSetLatestTime">配布物一覧の最終更新時刻。</param>
		public static bool IsExistsNewPack(double now, double structureSetLatestTime) {
			// A latest time still ahead of the device clock, or one that is zero or negative,
			// never counts as new. Otherwise, with now 2000 and latest 1500, the list is new
			// unless the cached value is the string form of 1500.
			if (now < structureSetLatestTime) {
				return false;
			}

			if (structureSetLatestTime <= 0) {
				return false;
			}

			return !UserCache.IsEqualValue(GROUP_STRUCTURE_SET, LATEST_TIME, structureSetLatestTime.ToString());
		}

		/// <summary>
		/// 配布物一覧の更新時刻をキャッシュに保存する。
		/// </summary>
		/// <param name="structureSetLatestTime">配布物一覧の最終更新時刻。</param>
		public static void ReadStructureSet(double structureSetLatestTime) {
			UserCache.Add(GROUP_STRUCTURE_SET, LATEST_TIME, structureSetLatestTime.ToString());
		}

		/// <summary>
		/// パックの未読判定を行う。
		/// </summary>
		/// <returns>パックが未読の場合は<c>true</c>、既読の場合は<c>false</c>。</returns>
		/// <param name="pack">パック情報。</param>
		public static bool IsNewStructurePack(ImmutablePurchaseSaleModel pack) {
			// Keyed by pack id with the pack's FromTime as the value, so a pack listed again with
			// a new FromTime reads as unread.
			return !UserCache.IsEqualValue(GROUP_STRUCTURE_PACK_READ, pack.Id.ToString(), pack.FromTime.ToString());
		}

		/// <summary>
		/// パックの既読をキャッシュに保存する。
		/// </summary>
		/// <param name="pack">パック情報。</param>
		public static void ReadStructurePack(ImmutablePurchaseSaleModel pack) {
			UserCache.Add(GROUP_STRUCTURE_PACK_READ, pack.Id.ToString(), pack.FromTime.ToString());
		}

		/// <summary>
		/// 指定したパックリストに存在しないIDの「パック既読キャッシュ」を削除する。
		/// </summary>
		/// <param name="currentPackList">現在有効なパックリスト。</param>
		public static void RemoveOldStructurePackCaches(List<ImmutablePurchaseSaleModel> currentPackList) {
			IEnumerable<string> keys = UserCache.GetKeys(GROUP_STRUCTURE_PACK_READ);
			if (keys == null) {
				return;
			}

			if (currentPackList == null) {
				currentPackList = new List<ImmutablePurchaseSaleModel>();
			}

			// ToList snapshots the keys so entries can be removed inside the loop. A null list is
			// treated as empty, which clears every read mark.
			keys.ToList().ForEach((key) => {
				bool find = currentPackList.Any(i => i.Id.ToString() == key);
				if (!find) {
					UserCache.Remove(GROUP_STRUCTURE_PACK_READ, key);
				}
			});
		}
	}
}
