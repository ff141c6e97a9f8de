using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会ステータス情報クラス
	/// </summary>
	public class CustomBattleStatusModel : StatusModel, ICustomBattleStatus {

		// コンストラクタ
		public CustomBattleStatusModel( string statusKey, string messageKey, JSONNode node ) : base( statusKey, messageKey, node ) { }

		/// <summary>  作成不可か  </summary>
		public bool IsCreateUnavailable { get; private set; }
		/// <summary>  作成できるか  </summary>
		public bool CanCreate { get; private set; }
		/// <summary>  参加できるか  </summary>
		public bool CanJoin { get; private set; }

		/// <summary>
		/// JSONParse
		/// </summary>
		protected override void Parse( JSONNode node ) {
			// Status is filled by the base parse, so it must run before the status comparison.
			base.Parse( node );
			// 作成不可かどうか
			IsCreateUnavailable = (Status == "createunavailable");
			// 作成できるかどうか
			CanCreate = ParseJSONValue<bool>( node, "can_create", true );
			// 参加できるかどうか
			CanJoin = ParseJSONValue<bool>( node, "can_join", true );
		}
	}
}
