/*
 * Shows a card's attack value, plus an optional bonus in parentheses, as right-aligned bitmap
 * numbers. UpdateCard chooses current or maximum-level values, Update sets both texts, and Layout
 * then places the attack number left of the bonus. Each number display is rebuilt only when its
 * color style changes, since the style is passed only when the display is created.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    #region CardDetailViewATK
    
    /// <summary>
    /// カード詳細：攻撃力表示
    /// 
    /// Details_mc → header_mc ← CardDetailViewHeader.cs → CardDetailViewATK.cs
    /// </summary>
    public class CardDetailViewATK : AppDisplayObjectContainer
    {
        private ImmutableCardModel mCard;
        private CardSpecialInfo mSpecialInfo;
		// ATK
		private BitmapFontDisplay mATK_mc;
		// ATK ( += 123 )
		private BitmapFontDisplay mATKPlus_mc;

        #region public

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CardDetailViewATK"/> class.
        /// </summary>
        public CardDetailViewATK(MovieClip asset) : base(asset)
        {
        }

        public override void Destroy()
        {
		    RemoveATK();
		    RemoveATKPlus();
            base.Destroy();
        }

        /// <summary>
        /// カード情報更新
        /// </summary>
        public void UpdateCard(ImmutableCardModel card, CardSpecialInfo specialInfo, bool isMaxModeDisplay)
        {
            mCard = card;
            mSpecialInfo = specialInfo;
            if (isMaxModeDisplay == true)
            {
                // Max mode reads MaxAttack and MaxAttackPlus; otherwise the card's current ATK and
                // AttackPlus are shown.
                Update(mCard.MaxAttack, mCard.MaxAttackPlus, isMaxModeDisplay);
            }
            else
            {
                Update(card.ATK, card.AttackPlus, isMaxModeDisplay);
            }
        }

        protected override void Layout()
        {
			var marginx = 10f;
			if (mATKPlus_mc != null)
			{
		        // Both numbers are right-aligned at x 0, so the attack number is shifted left by
		        // the bonus width plus 10. For example, a bonus 80 wide puts it at -90.
		        mATK_mc.x = mATKPlus_mc.x - mATKPlus_mc.width - marginx;
			}
			else
			{
		        mATK_mc.x = 0;
			}
        }

        #endregion

        #region private

		/// <summary>
		/// ATK+を更新
		/// </summary>
		private void Update(int atk, int plus, bool isMaxMode)
		{
			SetATKText(atk, isMaxMode);
			SetATKPlusText(plus, isMaxMode);
			// 幅算出に利用したテキストが変わっているのでレイアウト更新
			Layout();
		}

		/// <summary>
		/// ATKの表示
		/// </summary>
		private void SetATKText(int atk, bool isMaxMode)
		{
			// Green marks an attack element correction and yellow the plain value. Max mode
			// overrides both with pink.
			var style = mSpecialInfo != null && mSpecialInfo.HasATKElementCorrection ? NumberStyle.PURE_GREEN42 : NumberStyle.PURE_YELLOW76;
            if (isMaxMode == true)
            {
                style = NumberStyle.PURE_PINK100;
            }
			// A new display is created only on first use or when the style changes; otherwise only
			// its string is updated.
			if (mATK_mc == null || style != mATK_mc.Style)
			{
				RemoveATK();
			    mATK_mc = AddBitmapText(0, 0, style, 48);
			}
			mATK_mc.String = atk.ToString();
		}

		private void RemoveATK()
		{
			if (mATK_mc != null)
			{
				mAsset_mc.removeChild(mATK_mc);
				mATK_mc.Destroy();
                mATK_mc = null;
			}
		}

		/// <summary>
		/// ATK+の表示
		/// </summary>
		private void SetATKPlusText(int plus, bool isMaxMode)
		{
			// A zero bonus removes its display, which makes Layout put the attack number back at x
			// 0.
			if (plus == 0)
			{
				RemoveATKPlus();
				return;
			}
			var style = isMaxMode ? NumberStyle.PURE_PINK92 : NumberStyle.PURE_ORANGE100;
			if (mATKPlus_mc == null || style != mATKPlus_mc.Style)
			{
				RemoveATKPlus();
			    // The bonus is placed 5 lower than the attack number and drawn at size 40 instead
			    // of 48. A bonus of 123 shows as (+123).
			    mATKPlus_mc = AddBitmapText(0, 5, style, 40);
			}
			mATKPlus_mc.String = string.Format("(+{0})", plus);
		}

		private void RemoveATKPlus()
		{
		    if (mATKPlus_mc != null)
			{
				mAsset_mc.removeChild(mATKPlus_mc);
				mATKPlus_mc.Destroy();
                mATKPlus_mc = null;
			}
		}
		private BitmapFontDisplay AddBitmapText(float toX, float toY, NumberStyle style, int size)
		{
			var mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT, 1f);
			mc.Size = size;
			mAsset_mc.addChild(mc);
			mc.x = toX;
			mc.y = toY;
            return mc;
		}

        #endregion
    }

    #endregion
}
