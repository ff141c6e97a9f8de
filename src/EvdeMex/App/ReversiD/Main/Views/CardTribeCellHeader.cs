/*
 * Displays a header with a tribe-coloured base, a tribe icon, a card name and a card-type icon. At
 * construction the icons and the name are created and moved to layout clips in the asset. Update
 * selects frames from the tribe value and the card, and a null card hides the name and type while
 * still updating the tribe frames.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardTribeCellHeader : AppDisplayObjectContainer
    {

        private global::pumpkin.display.MovieClip mBase_mc;
        private global::pumpkin.display.MovieClip mTribe_mc;
        private CharacterNameText mCardName_txt;
        private global::pumpkin.display.MovieClip mCardType_mc;

        public CardTribeCellHeader(MovieClip asset)
            : base(asset)
        {
            AddChildren();
        }

        public override void Destroy()
        {
            DestroyTribe();
            DestroyCharacterName();
            DestroyCardType();
            mBase_mc = null;
            base.Destroy();
        }

        public void Update(Tribe tribe, ImmutableCardModel card)
        {
            // The tribe's enum value is used directly as the frame number for both the base and
            // the tribe icon, so the enum values must match the frame order of both clips.
            int frame = (int)tribe;
            mBase_mc.gotoAndStop(frame);
            mTribe_mc.gotoAndStop(frame);

            if (card == null)
            {
                // The tribe frames above are applied even when there is no card.
                mCardName_txt.visible = false;
                mCardType_mc.visible = false;
            }
            else
            {
                mCardName_txt.visible = true;

                // Always shows the Japanese name.
                mCardName_txt.Text = card.Name_JP;

                mCardType_mc.visible = true;
                // The card type is used directly as the frame of the type icon.
                mCardType_mc.gotoAndStop(card.CardType);
            }
        }

        private void AddChildren()
        {
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            AddTribe();
            AddCharacterName();
            AddCardType();
        }
        private void AddTribe()
        {
            // Created with GOD only as a starting frame; Update moves it to the real tribe. Its
            // position is copied from the tribe_layout clip.
            mTribe_mc = IconFactory.Tribe(Tribe.GOD, 46);
            mAsset_mc.addChild(mTribe_mc);
            MovieClip tribe = AsMovieClip(mAsset_mc, "tribe_layout");
            mTribe_mc.x = tribe.x;
            mTribe_mc.y = tribe.y;
        }
        private void DestroyTribe()
        {
            if (mTribe_mc != null)
            {
                mAsset_mc.removeChild(mTribe_mc);
                mTribe_mc = null;
            }
        }
        private void AddCharacterName()
        {
            // Takes the header's width at creation and a height of 36.
            mCardName_txt = new CharacterNameText(width, 36);
            mAsset_mc.addChild(mCardName_txt);

            var layout = AsMovieClip(mAsset_mc, "charaname_layout");
            mCardName_txt.x = layout.x;
            mCardName_txt.y = layout.y;
        }
        private void DestroyCharacterName()
        {
            if (mCardName_txt != null)
            {
                mCardName_txt.Destroy();
                // The text is destroyed and then detached from the asset.
                mAsset_mc.removeChild(mCardName_txt);
                mCardName_txt = null;
            }
        }
        private void AddCardType()
        {
            mCardType_mc = IconFactory.CardType(0);
            mAsset_mc.addChild(mCardType_mc);
            // Scaled to 0.75 before it is moved to the cardtype_layout position.
            Scale(mCardType_mc, 0.75f);

            MovieClip typeLayout = AsMovieClip(mAsset_mc, "cardtype_layout");
            mCardType_mc.x = typeLayout.x;
            mCardType_mc.y = typeLayout.y;
        }
        private void DestroyCardType()
        {
            if (mCardType_mc != null)
            {
                mAsset_mc.removeChild(mCardType_mc);
                mCardType_mc = null;
            }
        }
    }
}
