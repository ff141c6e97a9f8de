/*
 * Holds the decks of one deck type, built from server JSON, and answers questions about them by
 * 1-based deck number. The constructor sends trial decks through ParseTrial and every other type
 * through Parse. Both build one DeckTypeInfoModel and then call ParseList, which creates a
 * CardDeckModel per entry of "list" and hands each deck that same Info object. A deck number maps
 * to list position number minus one, so list order is what ties a number to a deck. Later calls
 * swap, empty or rename decks in place and pass card removals and replacements on to every deck.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models {
	public class CardDeckListModel : AppModel, ICardDeckList, IEnumerable {

		/// <summary>
		/// Kept in server order; position i holds deck number i + 1, which IsUsableDeckNo,
		/// IsEmptyDeckNo, RemoveDeck and ChangeDeckName rely on.
		/// </summary>
		private List<CardDeckModel> mDecks = new List<CardDeckModel>();

		/// <summary>
		/// 空のデッキリストを生成する
		/// </summary>
		public CardDeckListModel() {
		}

		/// <summary>
		/// デッキ種別、JSONデータにより、デッキリストを生成する
		/// </summary>
		/// <param name="deckType">  デッキ種別  </param>
		/// <param name="node">  JSONデータ  </param>
		/// <param name="cardBox">  所有カード情報  </param>
		public CardDeckListModel( DeckType deckType, JSONNode node, CardBoxModel cardBox ): this() {
			Type = deckType;

			if( Type == DeckType.TRIAL_DECK ) {
				ParseTrial( node );

			} else {
				Parse( node, cardBox );
			}
		}

		/// <summary>データの種別</summary>
		public DeckType Type { get; protected set; }
		/// <summary>種別の判定（通常デッキかどうか）</summary>
		public bool IsNormal { get { return Type == DeckType.NORMAL; } }
		/// <summary>種別の判定（CUPデッキかどうか）</summary>
		public bool IsCup { get { return Type == DeckType.CUP; } }
		/// <summary>種別の判定（クラスマッチデッキかどうか）</summary>
		public bool IsClassMatch { get { return Type == DeckType.CLASS_MATCH; } }
		/// <summary>種別の判定（限界突破デッキかどうか）</summary>
		public bool IsTower { get { return Type == DeckType.TOWER; } }
		/// <summary>種別の判定（トライアルデッキかどうか）</summary>
		public bool IsTrial { get { return Type == DeckType.TRIAL_DECK; } }
		/// <summary>デッキのタイプ情報</summary>
		public DeckTypeInfoModel Info { get; protected set; }
		/// <summary>最後に使用したデッキ番号</summary>
		public int LastUseDeckNo { get; protected set; }
		/// <summary>デッキ総数</summary>
		public int DeckCount { get { return mDecks.Count; } }

		/// <summary>閲覧</summary>
		public CardDeckModel this[int index] { get { return mDecks[index]; } }

		/// <summary>最も小さい番号の遊べるデッキを取得（遊べるデッキがない場合はnullを返す）</summary>
		public CardDeckModel GetFirstUsableDeck() {
			// Returns the first usable deck in list order, so with decks 1 and 3 usable, deck 1 is
			// returned; an empty list gives null.
			foreach( CardDeckModel deck in mDecks ) {
				if( deck.Usable() ) {
					return deck;
				}
			}

			return null;
		}

		/// <summary>遊べるデッキが存在するか（デッキが空の場合は存在しない）</summary>
		public bool ExistUsableDeck() {
			return GetFirstUsableDeck() != null;
		}

		/// <summary>指定したカードがスペシャルカード扱いか</summary>
		public CardSpecialInfo GetCardSpecialInfo( ImmutableCardModel card ) {
			return Info.GetCardSpecialInfo( card );
		}

		/// <summary>指定した番号のデッキが遊べるデッキか判定する</summary>
		public bool IsUsableDeckNo( int deckNo ) {
			// Numbers outside 1..DeckCount give false instead of throwing; e.g. with 3 decks, 0
			// and 4 are both false and 3 reads mDecks[2].
			if( deckNo <= 0 || DeckCount < deckNo ) {
				return false;
			}
			return mDecks[deckNo - 1].Usable();
		}

		/// <summary>指定した番号のデッキが空のデッキか判定する</summary>
		public bool IsEmptyDeckNo( int deckNo ) {
			// Same range guard as IsUsableDeckNo, so an out-of-range number is reported as not
			// empty.
			if( deckNo <= 0 || DeckCount < deckNo ) {
				return false;
			}
			return mDecks[deckNo - 1].IsEmpty();
		}

		/// IEnumeratorのインスタンスを返す
		public IEnumerator GetEnumerator() {
			return new ListEnumerator<CardDeckModel>( mDecks );
		}

		/// <summary>デッキを差し替える</summary>
		public void ChangeCardDeck( CardDeckModel newDeck ) {
			int i = 0;
			// Replaces the first deck whose No equals the new deck's No; when none matches, the
			// list is left unchanged.
			foreach( CardDeckModel cardDeck in mDecks ) {
				if( cardDeck.No == newDeck.No ) {
					mDecks[i] = newDeck;
					break;
				}
				i++;
			}
		}

		/// <summary>指定された番号のデッキを空の状態にする</summary>
		public CardDeckModel RemoveDeck( int deckNo ) {
			// No range check here, so deckNo must lie within 1..DeckCount. The empty replacement
			// reuses this list's Type and shared Info.
			CardDeckModel emptyDeck = new CardDeckModel( Type, deckNo, Info );
			mDecks[deckNo - 1] = emptyDeck;
			return emptyDeck;
		}

		/// <summary>デッキ名称を変更する</summary>
		public void ChangeDeckName(int deckNo, string newDeckName) {	
			// As in RemoveDeck, deckNo is used unchecked as a 1-based index.
			CardDeckModel deck = mDecks[deckNo - 1]; 	
			deck.ChangeDeckName(newDeckName);
		}

		/// <summary>最後に使ったデッキの番号を切り替える</summary>
		public void ChangeLastUseDeckNo( int deckNo ) {
			LastUseDeckNo = deckNo;
		}

		/// <summary>このデッキリストの全デッキから指定したunique_idのカードを削除する</summary>
		public void RemoveCardByUqId( string uqId ) {
			// 各デッキから削除
			foreach( CardDeckModel deck in mDecks ) {
				deck.RemoveCardByUqId( uqId );
			}
		}

		/// <summary>このデッキリストの全デッキのカードを指定のカードと差し替える</summary>
		public void ReplaceCard( ImmutableCardModel after ) {
			// 各デッキから差し替え
			foreach( CardDeckModel deck in mDecks ) {
				deck.ReplaceCard( after );
			}
		}

		/// <summary>デッキ１つを作成する場面で呼ばれる</summary>
		protected CardDeckModel CreateDeck( JSONNode node, CardBoxModel cardBox ) {
			return new CardDeckModel( Type, node, cardBox );
		}

		/// <summary>
		/// 種類を限定しない通常のリストの場合の解析
		/// </summary>
		/// <param name="node">  JSONデータ  </param>
		/// <param name="cardBox">  所有カード情報  </param>
		private void Parse( JSONNode node, CardBoxModel cardBox ) {

			// A null node leaves Info unset, LastUseDeckNo at 0 and the list empty.
			if( node == null ) {
				return;
			}

			// 共通情報
			Info = new DeckTypeInfoModel( Type, node );

			// 最後に使用したデッキNo
			LastUseDeckNo = ParseJSONValue<int>( node, "last_use_deck_no", 1 );

			// デッキ一覧
			ParseList( node, cardBox );
		}

		/// <summary>
		/// トライアルデッキの場合の解析
		/// </summary>
		/// <param name="node">  JSONデータ  </param>
		private void ParseTrial( JSONNode node ) {

			// 共通情報
			Info = new DeckTypeInfoModel( Type, node );

			// デッキ一覧
			ParseList( node, null );

			// 最後に使用したデッキ番号
			var lastUseDeckId = ParseJSONValue<string>( node, "last_use_deck_id", null );
			// Trial data names the last deck by a TrialDeckId string, so it is matched against the
			// decks ParseList has just built; ParseList must therefore run first.
			var lastDeck = lastUseDeckId == null ? null : mDecks.FirstOrDefault( deck => deck.TrialDeckId == lastUseDeckId );
			// Falls back to deck 1 when the id is missing or matches no deck, and to 0 when there
			// are no decks at all.
			LastUseDeckNo = lastDeck == null
				? mDecks.Count == 0 ? 0 : 1
				: lastDeck.No;
		}

		/// <summary>デッキ一覧の解析</summary>
		private void ParseList( JSONNode node, CardBoxModel cardBox ) {

			// Trial decks arrive here with a null cardBox. When "list" fails validation, no decks
			// are added.
			if( ValidateJSONValue( node, "list" ) ) {
				JSONArray list = node["list"].AsArray;
				foreach( JSONNode info in list ) {
					CardDeckModel deck = CreateDeck( info, cardBox );
					// Every deck shares the list's single Info instance.
					deck.Info = Info;
					mDecks.Add( deck );
				}
			}
		}
	}
}
