/*
 * Builds a lookup of ImmutableCardModel keyed by card id from the card_master array of a JSON
 * node, and records card_asset_last_modified. A null node leaves the table empty, with
 * LastModified 0 and IsRetrieved false. IsRetrieved becomes true only when at least one card was
 * parsed.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Common.Models {
    /// <summary>
    /// カードマスターのモデル
    /// </summary>
    public class CardMasterModel : AppModel, ICardMaster {

        #region プロパティ

        public double LastModified { get; private set; }

        public bool IsRetrieved { get; private set; }

        #endregion

        #region フィールド
        Dictionary<string, ImmutableCardModel> mCardTable = new Dictionary<string, ImmutableCardModel> ();
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardMasterModel ( JSONNode node ) {
            this.Parse ( node );
        }

        #endregion

        #region メソッド


        /// <summary>
        /// JSON解析
        /// </summary>
        /// <param name="node">JSONノード</param>
        void Parse ( JSONNode node ) {
            if ( node == null ) {
                return;
            }
            LastModified = ParseJSONValue ( node, "card_asset_last_modified", 0d );
            var iterator = node["card_master"].AsArray;
            foreach ( JSONNode cardNode in iterator ) {
                var card = new ImmutableCardModel ( cardNode );
                // Indexer assignment means a repeated id keeps the last card read instead of
                // throwing.
                mCardTable [ card.Id ] = card;
            }

            IsRetrieved = mCardTable.Count > 0;
        }

        public List<ImmutableCardModel> GenerateAllCardList () {
            // Returns a new list on every call, in the dictionary's enumeration order; changing
            // the list does not change the table.
            return mCardTable.Values.Cast<ImmutableCardModel>().ToList();
        }

        /// <summary>
        /// Returns null for an id that is not in the table.
        /// </summary>
        public ImmutableCardModel GetCardAt ( string cardId ) {
            if ( mCardTable.ContainsKey ( cardId ) ) {
                return mCardTable [ cardId ];
            }
            return null;
        }

        #endregion
    }
}
