/*
 * Adds mutation to the mission type list by looking up a per-type MutableMissionTypeModel. Time
 * refreshes, reward receipt, mission exchanges and mission clears are forwarded to that model.
 * Each forwarding method returns quietly, with false or nothing, when an argument is null or the
 * type has no entry.
 */
using SimpleJSON;

/** @ingroup Model */
namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// ミッション種別リストモデル(更新可能)
	/// </summary>
	public class MutableMissionTypeListModel : ImmutableMissionTypeListModel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="node">JSONノード</param>
		public MutableMissionTypeListModel(JSONNode node) : base(node)
		{
		}

		/// <summary>
		/// ミッション種別を取得する
		/// </summary>
		/// <param name="type">ミッション種別</param>
		/// <returns>ミッション種別</returns>
		public new MutableMissionTypeModel GetMissionType(MissionType type)
		{
			// Returns null when the base has no entry for the type. Through the as cast, it also
			// returns null when the stored entry is not a MutableMissionTypeModel.
			if (base.GetMissionType(type) == null)
			{
				return null;
			}

			return base.GetMissionType(type) as MutableMissionTypeModel;
		}

		/// <summary>
		/// 表示可能ミッションを更新する
		/// </summary>
		/// <param name="now">現在時刻</param>
		public void UpdateAvailableMissions(double now)
		{
			// The time is stored before looping, so every type filters against the same value.
			this.CurrentTime = now;
			foreach (MissionType type in this.mMissionTypes.Keys)
			{
				MutableMissionTypeModel missionType = this.GetMissionType(type);
				// The result is used without a null check, so each stored type must be a
				// MutableMissionTypeModel; the CreateMissionType override supplies those.
				missionType.UpdateAvailableMissions(this.CurrentTime);
			}
		}

		/// <summary>
		/// 報酬を受け取る
		/// </summary>
		/// <param name="source">受け取り元</param>
		/// <param name="result">受け取り結果</param>
		/// <returns>グループが進行したか</returns>
		public bool ReceiveReward(IMission source, ImmutableReceiveMissionRewardModel result)
		{
			if (source == null || result == null)
			{
				return false;
			}

			MutableMissionTypeModel missionType = this.GetMissionType(source.Type);
			if (missionType == null)
			{
				return false;
			}

			// True only when the reward finished the current beginner group and moved it forward.
			return missionType.ReceiveReward(source, result);
		}

		/// <summary>
		/// ミッションを交換する
		/// </summary>
		/// <param name="source">交換元</param>
		/// <param name="newMission">新しいミッション情報</param>
		public void ChangeMission(IMission source, MutableMissionModel newMission)
		{
			if (source == null || newMission == null)
			{
				return;
			}

			MutableMissionTypeModel missionType = this.GetMissionType(source.Type);
			if (missionType == null)
			{
				return;
			}

			missionType.ChangeMission(source, newMission);
		}

		/// <summary>
		/// 指定のミッションをクリアする
		/// </summary>
		/// <param name="newMission">対象となるミッション情報</param>
		public void ClearMission(MutableMissionModel newMission)
		{
			if (newMission == null)
			{
				return;
			}

			// The type is taken from the new mission itself, whereas ChangeMission uses the
			// source's type.
			MutableMissionTypeModel missionType = this.GetMissionType(newMission.Type);
			if (missionType == null)
			{
				return;
			}

			missionType.UpdateMission(newMission);
		}

		/// <summary>
		/// ミッション種別を作成する
		/// </summary>
		/// <param name="type">ミッション種別</param>
		/// <param name="node">JSONノード</param>
		/// <returns>ミッション種別</returns>
		protected override ImmutableMissionTypeModel CreateMissionType(MissionType type, JSONNode node)
		{
			// Makes the list hold mutable type models, which the as casts in GetMissionType depend
			// on.
			return new MutableMissionTypeModel(type, node);
		}
	}
}
