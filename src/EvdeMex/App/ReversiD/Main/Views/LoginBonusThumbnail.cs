/*
 * Draws one day cell of a login bonus calendar. Each Update rebuilds a RewardThumbnail and a day
 * clip inside the asset, picking the clip by item status and by whether the calendar is special.
 * The active day pulses its day clip every frame and starts with its reward at alpha 0; Attention
 * then animates that reward. Finished days are greyed.
 */
using UnityEngine;
using System;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Models;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class LoginBonusThumbnail : Thumbnail
    {
        /// <summary>
        /// Fixed at construction; prefixes the day clip's linkage with "Special".
        /// </summary>
        private bool mIsSpecial;
        private RewardThumbnail mThumb_mc;

        public LoginBonusThumbnail(bool isSpecial)
        {
            mIsSpecial = isSpecial;
            AddChildren();
        }

        public MovieClip Day_mc { get; private set; }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Attention()
        {
            // Everything hangs off sec: the fade gets 0.1 and 0.2, the move gets 0.4 and 0.3, and
            // the move sends the reward thumbnail to y -20.
            float sec = 0.3f;
            FadeIn(mThumb_mc, 0.1f, sec - 0.1f, false, "linear");
            MoveTo(mThumb_mc, mThumb_mc.x, -20.0f, 0.4f, sec, false, "easeOutElastic");
        }

        public void Update(ImmutableRewardModel reward, LoginBonusItemStatus status)
        {
            // Both children are dropped first, so Update can be called again on the same cell.
            if(mThumb_mc != null)
            {
                mThumb_mc.Destroy();
                mAsset_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }
            if(Day_mc != null)
            {
                mAsset_mc.removeChild(Day_mc);
                Day_mc = null;
            }

            mThumb_mc = new RewardThumbnail(true, false, false);
            mThumb_mc.Update(reward);
            mAsset_mc.addChild(mThumb_mc);

            bool isActive = status == LoginBonusItemStatus.ACTIVE;
            string linkage = isActive ? "LoginBonusViewActiveDays" : "LoginBonusViewNormalDays";
            if(mIsSpecial)
            {
                // For example, an active special cell uses "SpecialLoginBonusViewActiveDays".
                linkage = "Special" + linkage;
            }
            Day_mc = LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, linkage);
            // Clip frames count from 1, so a reward Index of 0 shows frame 1.
            Day_mc.gotoAndStop(reward.Index + 1);
            mAsset_mc.addChild(Day_mc);
            Day_mc.y = isActive ? 170 : 180 ;
            Day_mc.x = isActive ? 0 : 17;

            mThumb_mc.y = 0f;
            if(isActive)
            {
                float rad = 0f;
                this.addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
                {
                    // |cos| repeats every pi radians, so at 0.1 per frame one full pulse takes
                    // about 31 frames.
                    Day_mc.alpha = Mathf.Abs(Mathf.Cos(rad));
                    rad += 0.1f;
                });

                // The active reward starts invisible and stays hidden until something such as
                // Attention fades it in.
                mThumb_mc.alpha = 0f;
            }
            else if(status == LoginBonusItemStatus.END)
            {
                // 76/255 per channel, about 0.3, dims the reward of a finished day.
                mThumb_mc.colorTransform = new Color(76 / 255f, 76 / 255f, 76 / 255f);
            }
        }

        protected virtual void AddChildren()
        {
            AddAsset(null);
        }
    }

}
