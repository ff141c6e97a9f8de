/*
 * Asks whether to send a friend request to a player. It shows that player's leader card thumbnail
 * beside their name and win count, with no and yes buttons taken from the prebuilt view. The card
 * and text share one container placed at (135, 380) in the body, so their own coordinates are
 * relative to it. The thumbnail is the one part released explicitly, in Destroy, before the base
 * teardown.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using System;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class FriendApplyAlert : AbstractAlert
    {
        private ImmutableCardModel mUserLeaderCard;
        private string mUsername;
        private int mWonCount;
        private string mLeaderAssetId;
        private Tribe mTribe;

        private AppDisplayObjectContainer mUser_mc;
        private CardThumbnail mThumb_mc;
        private UnityTTFBitmapTextField mName_txt;

        /// <summary>
        /// leaderAssetId and tribe choose the image in the card thumbnail; username and wonCount
        /// become the text lines.
        /// </summary>
        public FriendApplyAlert(string username, int wonCount, string leaderAssetId, Tribe tribe, Action<IAlert, int> callback)
            : base(callback)
        {
            mUsername = username;
            mWonCount = wonCount;
            mLeaderAssetId = leaderAssetId;
            mTribe = tribe;
            InitBody();
            Layout();
        }

        public override void Destroy()
        {
            RemoveCard();
            base.Destroy();
        }

        protected override MovieClip CreateBody()
        {
            MovieClip alertView_mc = Linkage("FriendApplyAlertView");
            return alertView_mc.getChildByName<MovieClip>("body_mc");
        }

        private void InitBody()
        {
            InitLines();
            AddTitle("向這位玩家\n申請成為戰友嗎？", 53);
            AddUserInfo();
            AddButtons();
        }

        private void AddUserInfo()
        {
            mUser_mc = new AppDisplayObjectContainer();
            mUser_mc.addChild(mThumb_mc);
            AddCard();
            AddDetailText();
            mUser_mc.x = 135.0f;
            mUser_mc.y = 380.0f;
            mBody_mc.addChild(mUser_mc);
        }

        private void AddCard()
        {
            mThumb_mc = CardThumbnail.Create(null, false, true);
            mThumb_mc.Update(mLeaderAssetId, mTribe);
            mUser_mc.addChild(mThumb_mc);
        }

        private void RemoveCard()
        {
            // The null check lets RemoveCard run even when the thumbnail was never made or was
            // already released.
            if (mThumb_mc != null)
            {
                mThumb_mc.Destroy();
                mThumb_mc = null;
            }
        }

        private void AddDetailText()
        {
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC,
                ReversidText.COLOR_BROWN_DARK,
                38,
                TextFieldAlign.LEFT,
                true,
                1.3f);
            UnityTTFBitmapTextField text = ReversidText.CreateField(format);
            text.width = 590;
            text.height = 200;
            // Builds two lines, each ending in a newline: the name, then the win count followed by
            // a suffix. A count of 12 gives 12 followed by the suffix on the second line.
            text.text = mUsername + "\n";
            text.text += mWonCount + "勝\n";
            // These coordinates are relative to mUser_mc, not to the body.
            text.x = 210;
            text.y = 12;
            mUser_mc.addChild(text);
        }

        private void AddButtons()
        {
            // No reports NEGATIVE_INDEX and yes reports POSITIVE_INDEX, each bound to its named
            // clip in the view.
            AddAlertButton(NEGATIVE_INDEX, "否", AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("no_btn"));
            AddAlertButton(POSITIVE_INDEX, "是", AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("yes_btn"));
        }
    }
}
