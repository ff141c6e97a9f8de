/*
 * Provides the base for ranking list cells. A subclass calls AddChildren, which sets the ranking
 * base clip as the asset, optionally adds an icon, and attaches a card thumbnail, a username
 * status view, a rank number and a point number. Update fills these from an IRanking and switches
 * the base clip's frame for the player's own row. Tapping the thumbnail sends the positive
 * callback with this cell. Destroy uses null-safe Remove methods before the base teardown.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractRankingCell : AbstractCell
    {
        protected pumpkin.display.MovieClip mBase_mc;
        protected CardThumbnail mCardThumb_mc;

        protected UsernameStatusView mUsernameStatus_mc;
        protected BitmapFontDisplay mRank_mc;
        protected BitmapFontDisplay mPoint_mc;

        /// <summary>
        /// Chains with a null callback, so a tap on the thumbnail does nothing.
        /// </summary>
        public AbstractRankingCell()
            : this(null)
        {
        }

        public AbstractRankingCell(Action<ITableCell> selectedCallback)
            :base(selectedCallback)
        {
        }

        public override void Destroy()
        {
            RemoveCardThumb();
            RemoveUsernameStatus();
            RemoveRank();
            RemovePoint();
            base.Destroy();
        }

        /// <summary>
        /// Needs AddChildren to have run, since every display is used without a null check.
        /// </summary>
        public void Update(bool isSelf, IRanking ranking)
        {
            mCardThumb_mc.Update(ranking.User.LeaderCard, CardSort.GETTIME);

            // Frame 2 marks the player's own row and frame 1 is used for everyone else.
            mBase_mc.gotoAndStop(isSelf ? 2 : 1);

            UpdateUsernameStatus(ranking);
            UpdateRanking(ranking);
            // Example: 1200 points display as "1200P".
            mPoint_mc.String = ranking.Point + "P";
        }


        protected virtual void AddChildren()
        {
            // Must come first: base_mc and every later child are found in or added to the asset
            // set here.
            AddAsset(CreateRankingBaseCell());

            // An override that returns null skips the icon. CreateIcon is called again for the
            // clip that is actually added, and that clip goes on this container, not the asset.
            if (CreateIcon() != null)
            {
                addChild((global::pumpkin.display.DisplayObject)CreateIcon());
            }

            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            // Held still until Update picks the frame.
            mBase_mc.stop();
            AddCardThumb();
            AddUsernameStatus();
            AddRank();
            AddPoint();
        }

        protected virtual pumpkin.display.MovieClip CreateRankingBaseCell()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "RankingCell");
        }

        /// <summary>
        /// The default is a cup-point icon of size 45 at (443, 52). Overrides may return null to
        /// leave the icon out.
        /// </summary>
        protected virtual pumpkin.display.MovieClip CreateIcon()
        {
            var icon = IconFactory.CupPoint_Circle(45);
            icon.x = 443;
            icon.y = 52;

            return icon;
        }

        protected void UpdateUsernameStatus(IRanking ranking)
        {
            mUsernameStatus_mc.Update(
                ranking.User.CupTitleId,
                ranking.User.LastHighestClassId, 
                ranking.User.LastClassRankId,
                ranking.User.IsFriend,
                ranking.User.Username,
                ranking.User.IsOfficial,
                ranking.User.IsAmbassador);

        }
        /// <summary>
        /// The scale shrinks as the digits grow: below 100 it is 0.67, below 1000 it is 0.5, and
        /// otherwise 0.37. The rank is then centred in a band 190 high with a +2 offset; for
        /// example, a height of 100 gives y = 47.
        /// </summary>
        protected void UpdateRanking(IRanking ranking)
        {
            mRank_mc.String = ranking.Ranking + string.Empty;

            if (ranking.Ranking < 100)
            {
                Scale(mRank_mc, 0.67f);
            }
            else if (ranking.Ranking < 1000)
            {
                Scale(mRank_mc, 0.5f);
            }
            else
            {
                Scale(mRank_mc, 0.37f);
            }
            mRank_mc.y = ((190 - mRank_mc.height) * 0.5f) + 2;
        }

        protected void AddCardThumb()
        {
            // The sender is ignored; any tap goes through SelectPositive.
            mCardThumb_mc = CardThumbnail.Create((CardThumbnail sender)=>{SelectPositive();}, false, false);
            mCardThumb_mc.x = 220;
            mCardThumb_mc.y = 5;
            mAsset_mc.addChild(mCardThumb_mc);
        }
        /// <summary>
        /// Each Remove method checks for null and clears its field, so calling it twice does no
        /// harm.
        /// </summary>
        protected void RemoveCardThumb()
        {
            if(mCardThumb_mc != null)
            {
                mCardThumb_mc.Destroy();
                mCardThumb_mc = null;
            }
        }

        protected void AddUsernameStatus()
        {
            mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.CELL);
            mUsernameStatus_mc.x = 420;
            mUsernameStatus_mc.y = 135;
            mAsset_mc.addChild(mUsernameStatus_mc);
        }
        protected void RemoveUsernameStatus()
        {
            if(mUsernameStatus_mc != null)
            {
                mUsernameStatus_mc.Destroy();
                mUsernameStatus_mc = null;
            }
        }

        protected void AddRank()
        {
            mRank_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.CENTER);
            mRank_mc.x = 109;
            mRank_mc.y = 60;
            mAsset_mc.addChild(mRank_mc);
        }
        protected void RemoveRank()
        {
            if(mRank_mc != null)
            {
                mRank_mc.Destroy();
                mRank_mc = null;
            }
        }

        /// <summary>
        /// Overridable so subclasses can shift the point display; the default x is 500.
        /// </summary>
        protected virtual float GetPointX()
        {
            return 500;
        }

        protected void AddPoint()
        {
            // Starts with empty text until Update sets the points.
            mPoint_mc = Utils.BitmapFontDisplayFactory.Create(NumberStyle.CREAM100i, string.Empty);
            mPoint_mc.Size = 52;
            mPoint_mc.x = GetPointX();
            mPoint_mc.y = 52;
            mAsset_mc.addChild(mPoint_mc);
        }
        protected void RemovePoint()
        {
            if(mPoint_mc != null)
            {
                mPoint_mc.Destroy();
                mPoint_mc = null;
            }
        }
    }
}
