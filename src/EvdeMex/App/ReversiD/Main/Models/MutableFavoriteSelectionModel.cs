/*
 * Keeps the favorite cards parsed from a JSON array and answers whether a card is a favorite by
 * comparing UqId. It offers a copied list, an indexer and enumeration. Parse builds each card
 * through the virtual CreateCard. The mutable subclass overrides CreateCard to produce
 * MutableCardModel instances. Because Parse runs inside the base constructor, that override is
 * already in use during construction. The subclass also replaces or updates entries, always
 * storing copies made by CopyAsMutableCardModel.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class ImmutableFavoriteSelectionModel : AppModel, System.Collections.IEnumerable
    {
        protected List<ImmutableCardModel> mList;

        public ImmutableFavoriteSelectionModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// リストを返す
        /// </summary>
        public List<ImmutableCardModel> ToList()
        {
            // Returns a new list, so adding to or removing from the result leaves mList unchanged.
            return this.mList.ToList();
        }

        /// <summary>
        /// お気に入りに登録されているカードかどうか判別する.
        /// </summary>
        public bool IsExist(ImmutableCardModel card)
        {
            if (card == null)
            {
                return false;
            }
            return this.mList.Any(favorite => { return (card.UqId == favorite.UqId); });
        }

        /// <summary>
        /// Collections.Enumeratorメソッド.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableCardModel>(this.mList);
        }

        /// <summary>
        /// Called from Parse inside the base constructor, so an override must not rely on subclass
        /// fields set in its own constructor.
        /// </summary>
        protected virtual ImmutableCardModel CreateCard(JSONNode node)
        {
            return new ImmutableCardModel(node);
        }

        public ImmutableCardModel this[int index]
        {
            get { return mList[index]; }
        }

        private void Parse(JSONNode node)
        {
            if (node == null)
            {
                this.mList = new List<ImmutableCardModel>();
                return;
            }
            // A null node yields an empty list, so mList is never null after construction.
            this.mList = node.AsArray.Childs.Select(card => CreateCard(card)).ToList();
        }
    }

    public class MutableFavoriteSelectionModel : ImmutableFavoriteSelectionModel
    {
        public MutableFavoriteSelectionModel(JSONNode node)
            : base(node)
        {
        }

        public void SetFavorites(List<ImmutableCardModel> cards)
        {
            // The list is cleared first, so the following IsExist checks compare only against
            // cards already added from this input. For example, input [A, B, A2], where A2 has A's
            // UqId, stores copies of A and B only.
            this.mList.Clear();
            cards.ForEach(card =>
            {
                if (!IsExist(card))
                {
                    this.mList.Add((ImmutableCardModel)card.CopyAsMutableCardModel());
                }
            });
        }

        public bool UpdateFavoriteIfExists(ImmutableCardModel newCard)
        {
            if (newCard == null)
            {
                return false;
            }

            for (var i = 0; i < this.mList.Count; i++)
            {
                if (newCard.UqId == mList[i].UqId)
                {
                    // Replaces the entry at the same position with a copy, so order is kept and
                    // the caller's card is not stored.
                    this.mList[i] = (ImmutableCardModel)newCard.CopyAsMutableCardModel();
                    return true;
                }
            }

            return false;
        }

        protected override ImmutableCardModel CreateCard(JSONNode node)
        {
            return new MutableCardModel(node);
        }
    }
}
