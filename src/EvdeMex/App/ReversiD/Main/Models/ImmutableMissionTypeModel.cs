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
	/// ミッション種別モデルビュー (変更不可)
	/// </summary>
	public class ImmutableMissionTypeModel : AppModel
	{
		/// <summary>
		/// すべてのミッションリスト
		/// <see cref="mAllMissions"/>
		/// </summary>
		protected List<IMission> mAllMissions;

		/// <summary>
		/// 種類
		/// <see cref="Type"/>
		/// </summary>
		public MissionType Type { get; private set; }

		/// <summary>
		/// バッジ数
		/// <see cref="Badge"/>
		/// </summary>
		public int Badge { get; protected set; }

		/// <summary>
		/// 現在実行可能なミッション
		/// <see cref="AvailableDisplayMissions"/>
		/// </summary>
		public List<IMission> AvailableDisplayMissions { get; protected set; }

		/// <summary>
		/// 交換可能か
		/// <see cref="Changeable"/>
		/// </summary>
		public bool Changeable { get; protected set; }

		/// <summary>
		/// 初心者ミッショングループ
		/// <see cref="Group"/>
		/// </summary>
		public MissionGroup Group { get; protected set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="type">ミッション種別</param>
		/// <param name="node">JSONノード</param>
		public ImmutableMissionTypeModel(MissionType type, JSONNode node)
		{
			// Type is set before Parse because CreateMission, called during parsing, passes
			// this.Type into every mission.
			this.Type = type;
			// Starts empty and stays empty here; only the mutable subclass fills it through
			// UpdateAvailableMissions.
			this.AvailableDisplayMissions = new List<IMission>();
			this.Parse(node);
		}

		/// <summary>
		/// 初心者ミッションのグループステータスが有効か判定する
		/// </summary>
		/// <returns>初心者ミッションのグループステータスが有効か</returns>
		public bool HasBeginnerGroup()
		{
			// UNKNOWN means the node had no "group", so this type is not a beginner mission set.
			return this.Group != MissionGroup.UNKNOWN;
		}

		/// <summary>
		/// 新規ミッションが存在するか判定する
		/// </summary>
		/// <returns>新規ミッションが存在するか</returns>
		public bool IsNew()
		{
			// Only missions in the current group count, so a new mission in a later, locked group
			// shows no badge.
			return this.AvailableDisplayMissions
				.FirstOrDefault(mission => this.Group == mission.Group && mission.IsNew) != null;
		}

		/// <summary>
		/// IDからミッションを取得する
		/// </summary>
		/// <param name="id">ミッションID</param>
		/// <returns>ミッション</returns>
		public IMission GetMissionById(int id)
		{
			return this.mAllMissions.FirstOrDefault(mission => mission.Id == id);
		}

		/// <summary>
		/// 指定IDのミッションが交換可能か判定する
		/// </summary>
		/// <param name="id">ミッションID</param>
		/// <returns>交換可能か</returns>
		public bool ChangeableAt(int id)
		{
			// Looks in all missions, not just displayed ones, so a hidden mission can still be
			// found here.
			IMission mission = this.GetMissionById(id);
			if (mission == null)
			{
				return false;
			}

			if (!this.Changeable)
			{
				return false;
			}

			// The type-level Changeable flag is checked first; completion and PROGRESS status must
			// also hold for a swap.
			if (mission.IsCompleteMission)
			{
				return false;
			}

			bool result = mission.Status == MissionStatus.PROGRESS;

			return result;
		}

		/// <summary>
		/// グループ内のミッションが全て完了しているか判定する
		/// </summary>
		/// <returns>グループ内のミッションが全て完了しているか</returns>
		public bool IsAllMissionsCompletedPerGroup()
		{
			// An empty display list, or one with no mission in the current group, counts as all
			// complete.
			bool result = true;
			foreach (IMission mission in this.AvailableDisplayMissions)
			{
				if ((mission.Group == this.Group) && (mission.Status != MissionStatus.COMPLETE))
				{
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 初心者ミッションがすべて完了しているか判定する
		/// </summary>
		/// <returns>初心者ミッションがすべて完了しているか</returns>
		public bool IsBeginnerAllMissionsCompleted()
		{
			// TotalMission以外の場合はfalse
			if (this.Type != MissionType.TOTAL)
			{
				return false;
			}

			// 完了グループの場合は、trueを返す
			if (this.Group == MissionGroup.COMPLETE)
			{
				// Once the group reaches COMPLETE, no mission state is checked at all.
				return true;
			}

			// 現在表示可能なミッション中に、完了していないミッションが一つでもあるかどうか
			foreach (IMission mission in this.AvailableDisplayMissions)
			{
				// Unlike the per-group check, every displayed mission must be COMPLETE, whatever
				// its group.
				if (mission.Status != MissionStatus.COMPLETE)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// ミッションインスタンス生成
		/// </summary>
		/// <param name="type">ミッション種別</param>
		/// <param name="group">グループ</param>
		/// <param name="node">JSONNode</param>
		/// <returns>ミッション</returns>
		protected virtual IMission CreateMission(MissionType type, MissionGroup group, JSONNode node)
		{
			return new ImmutableMissionModel(type, group, node);
		}

		/// <summary>
		/// JSONパース処理
		/// </summary>
		/// <param name="node">JSONノード</param>
		private void Parse(JSONNode node)
		{
			// The server sends 1 for true; any other value, or a missing key, reads as not
			// changeable.
			this.Changeable = ParseJSONValue<int>(node, "changeable", 0) == 1;
			this.Badge = ParseJSONValue<int>(node, "badge", 0);
			this.Group = ParseEnum(node, "group", MissionGroup.UNKNOWN);

			if (this.Group == MissionGroup.UNKNOWN)
			{
				// Without a group, missions sit directly under "mission"; with a group, under a
				// lower-cased group name key.
				this.mAllMissions = this.ParseMissions(MissionGroup.UNKNOWN, node["mission"]);
			}
			else
			{
				this.mAllMissions = new List<IMission>();
				// Groups 1 to 3 are read in enum order, so mAllMissions holds the first group's
				// missions first; the enum's names must match the JSON keys once lower-cased.
				int missionGroupLevel = 4;
				for (int idx = 1; idx < missionGroupLevel; idx += 1)
				{
					MissionGroup missionGroup = (MissionGroup)idx;
					string groupName = missionGroup.ToString().ToLowerInvariant();
					List<IMission> missions = this.ParseMissions(missionGroup, node[groupName]["mission"]);
					this.mAllMissions.AddRange(missions);
				}
			}
		}

		/// <summary>
		/// JSONパース処理
		/// </summary>
		/// <param name="group">グループ</param>
		/// <param name="node">JSONノード</param>
		/// <returns>ミッションリスト</returns>
		private List<IMission> ParseMissions(MissionGroup group, JSONNode node)
		{
			List<IMission> missions = new List<IMission>();
			// A missing or non-array node gives an empty list instead of an error.
			JSONArray node_array = node.AsArray;

			if (node_array == null)
			{
				return missions;
			}

			for (int idx = 0, count = node_array.Count; idx < count; idx++)
			{
				// Goes through the virtual factory so the mutable subclass gets mutable missions.
				missions.Add(CreateMission(this.Type, group, node_array[idx]));
			}

			return missions;
		}
	}
}
