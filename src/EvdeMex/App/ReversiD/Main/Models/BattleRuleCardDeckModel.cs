/*
 * Wraps a card deck so that an optional battle rule, used for tournament and CUP play, can change
 * its cost limit and flag decks whose deck master the rule rejects. With no rule object, or one
 * whose HasRule is false, both overrides return exactly what CardDeckModel gives.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	public class BattleRuleCardDeckModel : CardDeckModel {

		/// <summary>
		/// May be null; every check treats null the same as a rule whose HasRule is false.
		/// </summary>
		private IDeckRule mDeckRule;

		public BattleRuleCardDeckModel( ICardDeck targetDeck, IDeckRule deckRule ): base( targetDeck ) {
			mDeckRule = deckRule;
		}

		/// <summary>対戦ルールが適用されているか（大会・CUP戦で使用する）</summary>
		public bool HasDeckRule { get { return mDeckRule != null && mDeckRule.HasRule; } }
		/// <summary>  デッキの最大コスト(対戦ルールの影響を受ける)  </summary>
		public override int GetMaxCost() {

			// 対戦ルールがない場合はノーマル上限値を返す
			if( mDeckRule == null || !mDeckRule.HasRule ) {
				return base.GetMaxCost();
			}

			// ルール指定されているコストがある場合
			if( mDeckRule.DeckCost > 0 ) {
				return mDeckRule.DeckCost;

				// 公式ルールの場合
			} else if( mDeckRule.IsOfficialRule ) {
				return 180;

				// それ以外の場合は、ノーマルルールの上限を適用
			} else {
				return base.GetMaxCost();
			}
		}

		/// <summary>  このデッキの不完全な点を取得する(対戦ルールの影響を受ける)  </summary>
		public override List<IncompleteDeckReason> GetIncompleteReasons() {
			// 基本チェック
			List<IncompleteDeckReason> reasons = base.GetIncompleteReasons();

			// 対戦ルールがない場合
			if( mDeckRule == null || !mDeckRule.HasRule ) {
				return reasons;
			}

			// 対戦ルールに合致しないデッキの場合
			if( !mDeckRule.IsValidDeckMaster( DeckMasterHelper.GetDeckMaster( this ) ) ) {
				reasons.Add( IncompleteDeckReason.RULE_VIOLATION );
			}

			return reasons;
		}
	}
}
