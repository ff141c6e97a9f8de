/*
 * Models a world that holds a list of battle areas, on top of CpuEventAreaModel. Parse reads the
 * base fields, the world id and name, and the area list from the same node. UpdateAll refreshes
 * the world first and then each of its areas.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class BattleWorldModel : CpuEventAreaModel, IBattleWorld
	{
		public override bool HasMultipleAreas { get { return MaxAreaCount > 1; } }
		public override BattleType BattleType { get { return global::BattleType.CPU_EVENT; } }

		/// 最大エリア数
		public int MaxAreaCount { get; private set; }
		
		public string WorldPageBgm { get; private set; }

		public BattleAreaListModel BattleAreaList { get; private set; }

		/// 最後にリリースした対戦エリアモジュール
		public IBattleArea LatestReleaseArea { get { return BattleAreaList.LatestReleaseArea; } }
		/// <summary>
		/// Both As properties return the latest released area only for a world with at most one
		/// area, and only if that area has the matching type. In every other case they return null.
		/// </summary>
		public TowerAreaModel AsTowerBattle {
			get {
				if (HasMultipleAreas) { return null; }
				var towerArea = LatestReleaseArea;
				if (towerArea is TowerAreaModel == false) { return null; }
				
				return towerArea as TowerAreaModel;
			}
		}
		public BattleAreaModel AsEventBattle
		{
			get {
				if (HasMultipleAreas) { return null; }
				var area = LatestReleaseArea;
				if (area is BattleAreaModel == false) { return null; }
				
				return area as BattleAreaModel;
			}
		}

		public BattleWorldModel(JSONNode node) : base(node) {}
		
		public override void UpdateAll()
		{
			base.UpdateAll();
			foreach (BattleAreaModel area in BattleAreaList) {
				area.UpdateAll();
			}
		}

		public BattleAreaModel GetBattleArea(string battleId)
		{
			return BattleAreaList.GetBattleArea(battleId);
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			Id = ParseJSONValue<string>(node, "world_id", string.Empty);
			Name = ParseJSONValue<string>(node, "world_name", string.Empty);
			MaxAreaCount = ParseJSONValue<int>(node, "area_count", 0);
			BattleAreaList = new BattleAreaListModel(node);
			if (Extra != null) {
				WorldPageBgm = ParseJSONValue<string>(Extra, "world_page_bgm", string.Empty);
			}

			// Areas receive the world id only in multi-area worlds. The id is read after Id is set
			// from world_id, so the areas get that value.
			if (HasMultipleAreas) {
				foreach (BattleAreaModel area in BattleAreaList) {
					area.TargetWorldId = Id;
				}
			}
		}
	}
}
