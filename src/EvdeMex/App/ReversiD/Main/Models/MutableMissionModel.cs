using SimpleJSON;

/** @ingroup Model */
namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// ミッションモデル(更新可能)
	/// </summary>
	public class MutableMissionModel : ImmutableMissionModel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="type">ミッション種別</param>
		/// <param name="group">グループ</param>
		/// <param name="node">JSONノード</param>
		public MutableMissionModel(MissionType type, MissionGroup group, JSONNode node) : base(type, group, node)
		{
		}

		/// <summary>
		/// ミッションステータスを更新する
		/// </summary>
		/// <param name="newStatus">ミッションステータス</param>
		public void ChangeStatus(MissionStatus newStatus)
		{
			// Only changes state; the owning type model's lists and badge are not refreshed here.
			this.Status = newStatus;
		}

		/// <summary>
		/// 新規表示ミッション情報を更新する
		/// </summary>
		/// <param name="isNew">新規か</param>
		public void ChangeNew(bool isNew)
		{
			// Cleared by MutableMissionTypeModel.ReadMissions and set to true for a freshly
			// received TOTAL mission.
			IsNew = isNew;
		}
	}
}
