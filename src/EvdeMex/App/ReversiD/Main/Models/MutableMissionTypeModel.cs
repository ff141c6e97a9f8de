/*
 * Keeps one mission type's missions current as time passes and rewards are claimed.
 * UpdateAvailableMissions rebuilds the visible list from all missions, filtering by beginner-group
 * stage and session time, then sorts it. Each mutator edits the full list or the badge count, then
 * calls it again with the stored time. Because the base constructor's parsing calls the
 * CreateMission override, every mission is a MutableMissionModel; the casts in ChangeStatus and
 * ReadMissions rely on this.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

// ミッション種別モデル定義
/** @ingroup Model */
namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// ミッション種別モデル(更新可能)
	/// </summary>
	public class MutableMissionTypeModel : ImmutableMissionTypeModel
	{
		/// <summary>
		/// Last time passed to UpdateAvailableMissions. It stays 0 until that first call and is
		/// reused by every mutator's refresh.
		/// </summary>
		private double mNow;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="type">ミッション種別</param>
		/// <param name="node">JSONノード</param>
		public MutableMissionTypeModel(MissionType type, JSONNode node) : base(type, node)
		{
			// 処理なし
		}

		/// <summary>
		/// 表示可能ミッションを更新する
		/// </summary>
		/// <param name="now">現在時刻</param>
		public void UpdateAvailableMissions(double now)
		{
			this.mNow = now;
			// The current list is cleared in place and refilled, then Sort replaces it with a new
			// list instance.
			this.AvailableDisplayMissions.Clear();

			foreach (IMission mission in this.mAllMissions)
			{
				// 上の目標が達成していない場合は何もしない
				if (this.HasBeginnerGroup() && this.Group - mission.Group > 0)
				{
					// Enum subtraction compares group stages. With current Group 2, a group-1
					// mission gives 1 and is hidden, while group-2 and later missions stay.
					// Without a beginner group, nothing is skipped here.
					continue;
				}

				// 有効期限切れチェック
				if (mission.IsInSession(this.mNow))
				{
					// Only missions whose session covers the stored time become visible.
					this.AvailableDisplayMissions.Add(mission);
				}
			}

			// ソート
			this.Sort();
		}

		/// <summary>
		/// ミッションステータスを変更する
		/// </summary>
		/// <param name="id">ミッションID</param>
		/// <param name="status">ミッションステータス</param>
		public void ChangeStatus(int id, MissionStatus status)
		{
			// The ID is searched in all missions, so a mission that is not currently visible can
			// still change status.
			foreach (IMission mission in this.mAllMissions)
			{
				if (mission.Id == id)
				{
					(mission as MutableMissionModel).ChangeStatus(status);
					// The badge drops by one only for COMPLETE; any other status leaves the count
					// unchanged.
					if (status == MissionStatus.COMPLETE)
					{   // 報酬受け取りの場合のみ減算
						this.Badge--;
					}
					// The refresh also re-sorts, since status is one of the sort keys.
					this.UpdateAvailableMissions(this.mNow);
					break;
				}
			}
		}

		/// <summary>
		/// ミッションを読み込む
		/// </summary>
		public void ReadMissions()
		{
			this.AvailableDisplayMissions.ForEach(mission =>
			{
				if (this.Group == mission.Group)
				{
					(mission as MutableMissionModel).ChangeNew(false);
				}
			});
		}

		/// <summary>
		/// ミッションを交換する
		/// </summary>
		/// <param name="targetMission">交換元</param>
		/// <param name="newMission">新しいミッション情報</param>
		public void ChangeMission(IMission targetMission, MutableMissionModel newMission)
		{
			// 変更不可だったら、処理しない
			if (this.Changeable == false)
			{
				return;
			}
			// The single allowed exchange is used up here, before the target is searched, so an ID
			// that is not found still consumes it.
			this.Changeable = false;

			foreach (IMission mission in this.mAllMissions)
			{
				if (mission.Id != targetMission.Id)
				{
					continue;
				}

				// The loop breaks right after the list is changed, so the enumerator never
				// advances over the modified collection.
				this.mAllMissions.Remove(targetMission);
				this.mAllMissions.Add(newMission);
				this.UpdateAvailableMissions(this.mNow);
				break;
			}
		}

		/// <summary>
		/// 新しいトータルミッションを交換する
		/// </summary>
		/// <param name="oldMission">交換元</param>
		/// <param name="newMission">新しいミッション情報</param>
		public void SwapNewTotalMission(IMission oldMission, MutableMissionModel newMission)
		{
			this.mAllMissions.Remove(oldMission);
			this.mAllMissions.Add(newMission);

			// A replacement that is already ACHIEVE adds one to the badge count.
			if (newMission.Status == MissionStatus.ACHIEVE)
			{
				this.ChangeBadge(this.Badge + 1);
			}

			this.UpdateAvailableMissions(this.mNow);
		}

		/// <summary>
		/// ミッションを更新する
		/// </summary>
		/// <param name="updatedMission">更新済み情報</param>
		public void UpdateMission(MutableMissionModel updatedMission)
		{
			foreach (IMission mission in this.mAllMissions)
			{
				if (mission.Id != updatedMission.Id)
				{
					continue;
				}

				// Uses the same remove-then-break pattern as ChangeMission, so the foreach never
				// continues over the changed list.
				this.mAllMissions.Remove(mission);

				// The badge is adjusted for both the old and new mission. ACHIEVE replaced by
				// ACHIEVE nets 0, and ACHIEVE replaced by PROGRESS nets minus one.
				if (mission.Status == MissionStatus.ACHIEVE)
				{
					this.ChangeBadge(this.Badge - 1);
				}

				this.mAllMissions.Add(updatedMission);

				if (updatedMission.Status == MissionStatus.ACHIEVE)
				{
					this.ChangeBadge(this.Badge + 1);
				}

				this.UpdateAvailableMissions(this.mNow);
				break;
			}
		}

		/// <summary>
		/// 報酬受け取り処理
		/// </summary>
		/// <param name="source">報酬元</param>
		/// <param name="result">報酬受け取り結果情報</param>
		/// <returns>グループが進行したか</returns>
		public bool ReceiveReward(IMission source, ImmutableReceiveMissionRewardModel result)
		{
			// Order matters here. Completing the source first takes one off the badge and
			// refreshes. The replacement missions are merged next, and only then is the group
			// checked, so the check sees the final statuses.
			this.ChangeStatus(source.Id, MissionStatus.COMPLETE);

			if (result.NewTotalMission != null)
			{
				this.SwapNewTotalMission(source, result.NewTotalMission);
			}

			if (result.NewCompleteMission != null)
			{
				UpdateMission(result.NewCompleteMission);
			}

			return this.ProgressGroupIfRequired();
		}

		/// <summary>
		/// ミッションインスタンス生成
		/// </summary>
		/// <param name="type">ミッション種別</param>
		/// <param name="group">グループ</param>
		/// <param name="node">JSONNode</param>
		/// <returns>ミッション</returns>
		protected override IMission CreateMission(MissionType type, MissionGroup group, JSONNode node)
		{
			return new MutableMissionModel(type, group, node);
		}

		#region Member Methods

		/// <summary>
		/// 初心者ミッショングループを必要に応じて進行させる
		/// </summary>
		/// <returns>初心者ミッショングループが進行したか</returns>
		private bool ProgressGroupIfRequired()
		{
			if (this.HasBeginnerGroup() == false)
			{
				return false;
			}

			// すでに完了の場合は処理しない
			if (this.Group == MissionGroup.COMPLETE)
			{
				return false;
			}

			// ミッショングループが全て終了した場合
			if (this.IsAllMissionsCompletedPerGroup())
			{
				// Moves to the next group enum value and refreshes, so the next stage's missions
				// become visible.
				this.Group = this.Group + 1;
				this.UpdateAvailableMissions(this.mNow);
				return true;
			}

			return false;
		}

		/// <summary>
		/// ミッションをソートする
		/// </summary>
		private void Sort()
		{
			this.AvailableDisplayMissions = Sort(AvailableDisplayMissions);
		}

		/// <summary>
		/// ミッションをソートする
		/// </summary>
		/// <param name="target">対象リスト</param>
		/// <returns>ソート済みリスト</returns>
		private List<IMission> Sort(List<IMission> target)
		{
			// A null list comes back as null rather than empty.
			if (target == null)
			{
				return null;
			}

			// Sort keys, in order: group ascending, then ACHIEVE missions first, then
			// COMPLETE-status missions set apart from the rest. Which side COMPLETE missions fall
			// on depends on how COMPLETE and UNKNOWN compare as enum values. Next, missions
			// without the complete-mission flag come before flagged ones, and finally ID
			// ascending.
			var tmp = target.OrderBy(mission => mission.Group) // グループで昇順
				.ThenBy(mission => mission.Status == MissionStatus.ACHIEVE ? -1 : 0)
				.ThenBy(mission => mission.Status == MissionStatus.COMPLETE ? mission.Status : MissionStatus.UNKNOWN)
				.ThenBy(mission => mission.IsCompleteMission ? 1 : 0)
				.ThenBy(mission => mission.Id); // ID昇順

			return tmp.ToList();
		}

		/// <summary>
		/// バッジを変更する
		/// </summary>
		/// <param name="newBadge">バッジ</param>
		private void ChangeBadge(int newBadge)
		{
			this.Badge = newBadge;
		}

		#endregion Member Methods
	}
}
