using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

/** @ingroup Model */
namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// ミッション受け取り結果(変更不可)
	/// </summary>
	public class ImmutableReceiveMissionRewardModel : AppModel
	{
		/// <summary>
		/// 配布報酬情報
		/// <see cref="DistRewards"/>
		/// </summary>
		public ImmutableDistRewardsModel DistRewards { get; private set; }

		/// <summary>
		/// 新しいトータルミッション情報
		/// <see cref="NewTotalMission"/>
		/// </summary>
		public MutableMissionModel NewTotalMission { get; private set; }

		/// <summary>
		/// 完了したミッション情報
		/// <see cref="NewCompleteMission"/>
		/// </summary>
		public MutableMissionModel NewCompleteMission { get; private set; }

		/// <summary>
		/// 報酬受取したミッション情報
		/// <see cref="TargetMission"/>
		/// </summary>
		public IMission TargetMission { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="target">受け取り報酬</param>
		/// <param name="node">JSONNode</param>
		public ImmutableReceiveMissionRewardModel(IMission target, JSONNode node)
		{
			this.TargetMission = target;
			this.Parse(node);
		}

		/// <summary>
		/// 受け取ったパース処理
		/// </summary>
		/// <param name="node">JSONNode</param>
		private void Parse(JSONNode node)
		{
			// Rewards are always parsed; the "mission" block is optional and fills at most one of
			// the two properties.
			this.DistRewards = new ImmutableDistRewardsModel(node);

			if (node["mission"] != null)
			{
				// A TOTAL mission is replaced by a next one, marked new; other types get an
				// updated copy of the same mission.
				if (this.TargetMission.Type == MissionType.TOTAL)
				{
					// The new mission takes type and group from the claimed mission, not from the
					// JSON.
					this.NewTotalMission = new MutableMissionModel(this.TargetMission.Type, this.TargetMission.Group, node["mission"]);
					this.NewTotalMission.ChangeNew(true);
				}
				else
				{
					this.NewCompleteMission = new MutableMissionModel(this.TargetMission.Type, this.TargetMission.Group, node["mission"]);
				}
			}
		}
	}
}
