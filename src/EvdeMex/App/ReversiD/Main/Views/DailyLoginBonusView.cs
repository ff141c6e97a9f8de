/*
 * Builds and animates a modal panel showing the daily login rewards and the player's
 * continuous-login progress. Build adds a dimmed background, the SWF asset, an optional special
 * banner, one of two label sets, five reward slots and the continuous reward, then scales and
 * centres the asset. Show slides and fades the asset in, then highlights the active slot and waits
 * for a click that hides the view and runs the caller's callback. The banner image can arrive
 * late: the view subscribes to ImageStore, applies the matching material, then unsubscribes, and
 * Destroy also unsubscribes. Build must run before Show, since Show moves mAsset_mc.
 */
using System;

using UnityEngine;

using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.swf;
using pumpkin.tweener;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

	public class DailyLoginBonusView : AppDisplayObjectContainer, ILoginBonusView {
		/// <summary>
		/// Fixed banner size applied after a material is set, whatever the texture's own size; half
		/// of each (454, 101.5) is where the loading indicator sits.
		/// </summary>
		const int SPECIAL_BANNER_SIZE_W = 908;
		const int SPECIAL_BANNER_SIZE_H = 203;

		/// <summary>
		/// Read-only models: the daily one supplies rewards, Progress and BannerURL; the continuous
		/// one supplies the count, Remain, the achievement flag and Rewards[0].
		/// </summary>
		ImmutableDailyLoginBonusModel mLoginBonus;
		ImmutableContinuouslyLoginBonusModel mContinuousLoginBonus;

		BackgroundView                        mBg_mc;
		/// <summary>
		/// Set only when a drawn slot's index equals Progress; it stays null otherwise, and Show
		/// then skips Attention.
		/// </summary>
		LoginBonusThumbnail                   mActiveThumb_mc;
		Banner                                mSpecialBanner_mc;

		public DailyLoginBonusView(ImmutableDailyLoginBonusModel loginBonus, ImmutableContinuouslyLoginBonusModel continuousLoginModel)
		{	mLoginBonus           = loginBonus;
			mContinuousLoginBonus = continuousLoginModel;
		}

		/// <summary>
		/// Layout runs after AddChildren so the measured width and height of mAsset_mc include
		/// every label and thumbnail.
		/// </summary>
		public void Build ()
		{	AddChildren();
			Layout();
		}

		public void Show (Action callback)
		{	float destY = this.mAsset_mc.y;
			float duration = 0;
			this.mAsset_mc.alpha = 0;
			this.mAsset_mc.y += 30;
			this.MoveTo(this.mAsset_mc, this.mAsset_mc.x, destY, 0.4f, duration, false, "easeOutExpo");
			this.FadeIn(this.mAsset_mc, 0.2f, duration, false, "linear").OnComplete(delegate()
			{	if (this.mActiveThumb_mc != null)
				{	this.mActiveThumb_mc.Attention();
				}

				// The listener is added only after the fade completes, so clicks during the intro
				// do nothing; a click hides the view rather than destroying it.
				this.addEventListener(MouseEvent.CLICK, (e)=>{
					this.visible = false;
					callback();
				});
			}).OnStart(delegate()
			{	AudioManager.PlayAudioEvent("sfx_sys001");
			});
		}

		override public void Destroy ()
		{	//---Background---//
			// Both removal helpers check for null, so Destroy does nothing for parts that were
			// never built.
			this.RemoveBg();

		    //---SpecialBanner---//
		    this.RemoveSpecialBanner();

			base.Destroy();
		}

		protected override void Layout()
		{	base.Layout();

			// Scaling comes first so centring uses the scaled size; if the stage is 100 units
			// wider than the asset, x becomes 50.
			LayoutUtils.ScaleToStageScale(this.mAsset_mc);
			this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
			this.mAsset_mc.y = (LayoutUtils.STAGE_H - this.mAsset_mc.height) * 0.5f;
		}

		private void AddChildren ()
		{	//---Background---//
			// The background goes directly on this container, before the asset, so it is drawn
			// beneath it; every later helper adds to mAsset_mc and so must run after AddAsset.
			this.AddBg();

			string myClassName = "DailyLoginBonusView";
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, myClassName));

		    //---SpecialBanner---//
		    this.AddSpecialBanner();

			// Exactly one label set is built: the achievement message or the running count with
			// days remaining.
			if (mContinuousLoginBonus.IsAchievement)
			{	this.AddAchivementLabel();
			}
			else
			{	this.AddContinuousLabel();
			}

			this.AddRewards();

			this.AddContinuousReward();
		}

		private void AddBg ()
		{	this.mBg_mc = new BackgroundView(0.6f, true);
			base.addChild(this.mBg_mc);
		}

		private void RemoveBg ()
		{	if (this.mBg_mc != null)
			{	this.mBg_mc.Destroy();
				this.mBg_mc = null;
			}
		}

		private void AddAchivementLabel()
		{	int offsetX = MathUtils.GetDigit(this.mContinuousLoginBonus.ContinuousLoginCount) * 10;

			TextFormat fmt = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_PINK, 42, TextFieldAlign.RIGHT);
			UnityTTFBitmapTextField field = ReversidText.CreateField(fmt);
			field.width = 500;
			// The right-aligned count field ends near x 500 plus offsetX, next to the left-aligned
			// message that starts just after it.
			field.x = 0 + offsetX + 7;
			field.y = 880;
			field.text = $"{this.mContinuousLoginBonus.ContinuousLoginCount}日";

			TextFormat subfmt = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.LEFT);
			UnityTTFBitmapTextField subfield = ReversidText.CreateField(subfmt);
			subfield.width = 500;
			subfield.x = 500 + offsetX + 10;
			subfield.y = 880;
			subfield.text = "連続ログイン達成！";

			TextFormat tomorrowFmt = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.CENTER);
			UnityTTFBitmapTextField tomorrowField = ReversidText.CreateField(tomorrowFmt);
			tomorrowField.width = 100;
			tomorrowField.x = 610;
			tomorrowField.y = 950;
			tomorrowField.text = "明日からまたはじまるよ！";

			this.mAsset_mc.addChild(field);
			this.mAsset_mc.addChild(subfield);
			this.mAsset_mc.addChild(tomorrowField);
		}

		private void AddContinuousLabel()
		{	int offsetX = 20 + MathUtils.GetDigit(this.mContinuousLoginBonus.ContinuousLoginCount) * 10;
			const int offsetY = 874;

			TextFormat fmt = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_PINK, 40, TextFieldAlign.RIGHT);
			UnityTTFBitmapTextField field = ReversidText.CreateField(fmt);
			field.width = 500;
			field.x = 0 + offsetX + 5;
			field.y = offsetY - 5;
			field.text = $"{this.mContinuousLoginBonus.ContinuousLoginCount}";

			TextFormat subfmt = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_PINK, 34, TextFieldAlign.RIGHT);
			UnityTTFBitmapTextField subfield = ReversidText.CreateField(subfmt);
			subfield.width = 500;
			subfield.x = field.x + 35;
			subfield.y = offsetY;
			subfield.text = "日";

			TextFormat subfmt2 = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.LEFT);
			UnityTTFBitmapTextField subfield2 = ReversidText.CreateField(subfmt2);
			subfield2.width = 500;
			subfield2.x = subfield.x + 503;
			subfield2.y = offsetY;
			subfield2.text = "連續登入中！";

			//THE REMAIN
			int offsetX2 = -((MathUtils.GetDigit(this.mContinuousLoginBonus.Remain) - 1) * 10);
			const int offsetY2 = 925;

			TextFormat fmt3 = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.LEFT);
			UnityTTFBitmapTextField field3 = ReversidText.CreateField(fmt3);
			field3.width = 500;
			field3.x = 0 + offsetX2 + 440;
			field3.y = offsetY2;
			field3.text = "再進行";

			TextFormat fmt4 = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_LIGHT_GREEN, 40, TextFieldAlign.LEFT);
			UnityTTFBitmapTextField field4 = ReversidText.CreateField(fmt4);
			field4.width = 490;
			field4.x = field3.x + 97;
			field4.y = offsetY2 - 4;
			field4.text = $"{this.mContinuousLoginBonus.Remain}";

			TextFormat subfmt3 = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_LIGHT_GREEN, 34, TextFieldAlign.LEFT);
			UnityTTFBitmapTextField subfield3 = ReversidText.CreateField(subfmt3);
			subfield3.width = 490;
			// The unit moves right 26 per extra digit so it clears a wider number; with a result
			// of 2, field4.x is 527 and subfield3.x is 587.
			subfield3.x = field4.x + 34 + ((MathUtils.GetDigit(this.mContinuousLoginBonus.Remain) - 1) * 26);
			subfield3.y = offsetY2;
			subfield3.text = "日";

			TextFormat subfmt4 = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.LEFT);
			UnityTTFBitmapTextField subfield4 = ReversidText.CreateField(subfmt4);
			subfield4.width = 500;
			subfield4.x = subfield3.x + 38;
			subfield4.y = offsetY2;
			subfield4.text = "的連續登入可";

			TextFormat fmt5 = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.CENTER);
			UnityTTFBitmapTextField field5 = ReversidText.CreateField(fmt5);
			field5.width = 500;
			field5.x = 400;
			field5.y = offsetY2 + 52;
			field5.text = "獲得額外獎勵!!";

			// All labels go on mAsset_mc so they move, scale and fade with the asset.
			this.mAsset_mc.addChild(field);
			this.mAsset_mc.addChild(subfield);
			this.mAsset_mc.addChild(subfield2);
			this.mAsset_mc.addChild(field3);
			this.mAsset_mc.addChild(field4);
			this.mAsset_mc.addChild(subfield3);
			this.mAsset_mc.addChild(subfield4);
			this.mAsset_mc.addChild(field5);
		}

		private void AddSpecialBanner ()
		{	if (this.mSpecialBanner_mc != null || mLoginBonus.BannerURL == null)
			{	return;
			}

		    // Subscribing before GetImage lets a later load reach OnImageStore; if GetImage yields
		    // null, SetSpecialBannerMaterial returns early and the subscription stays.
		    ImageStore.Instance.ImageStoreEvent += this.OnImageStore;

		    string url = mLoginBonus.BannerURL;
		    this.mSpecialBanner_mc = new Banner(url, 0.2f);
		    this.mSpecialBanner_mc.x = 59;
		    this.mSpecialBanner_mc.y = 77;

			this.mAsset_mc.addChild(this.mSpecialBanner_mc);
			this.mSpecialBanner_mc.ShowIndicator(454, 101.5f);
		    this.SetSpecialBannerMaterial(ImageStore.Instance.GetImage(url));
		}

		private void RemoveSpecialBanner ()
		{	ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
			if (this.mSpecialBanner_mc != null)
			{	this.mSpecialBanner_mc.Destroy();
				this.mAsset_mc.removeChild(this.mSpecialBanner_mc);
				this.mSpecialBanner_mc = null;
			}
		}

		private void AddRewards ()
		{	int rewardsSize = mLoginBonus.Rewards.Count;
			// Always five slots; rewards past the fifth are not drawn.
			for (int i = 0 ; i < 5 ; ++i)
			{	//ちょっとおかしいが、う◯こマスは右詰にするためこのような感じになっている
				// Since i stays below 5, col always equals i.
				int col = Mathf.FloorToInt(i % 5);

				LoginBonusThumbnail thumb_mc = null;
				if (i < rewardsSize)
				{	ImmutableRewardModel reward = mLoginBonus.Rewards[i];

					thumb_mc = new LoginBonusThumbnail(false);

					bool isActive = mLoginBonus.Progress == i;

					LoginBonusItemStatus dateitemSt = LoginBonusItemStatus.UNKNOWN;
					// Status follows Progress: with Progress 2, slots 0 and 1 are END, slot 2 is
					// ACTIVE, slots 3 and 4 are STILL.
					if (mLoginBonus.Progress > i)
					{	dateitemSt = LoginBonusItemStatus.END;
					}
					else if (mLoginBonus.Progress == i)
					{	dateitemSt = LoginBonusItemStatus.ACTIVE;
					}
					else
					{	dateitemSt = LoginBonusItemStatus.STILL;
					}

					thumb_mc.Update(reward, dateitemSt);

					if (isActive)
					{	this.mActiveThumb_mc = thumb_mc;
					}

					// The first four slots form a row at 0.84 scale with y 481 and x = col * 167 +
					// 85, giving 85, 252, 419 and 586; the fifth is larger and placed alone at x
					// 749 or 753.
					if (i != 4)
					{	thumb_mc.y = 443;
						thumb_mc.scaleX = thumb_mc.scaleY = 0.84f;
						thumb_mc.x = col * 167 + 85;
						thumb_mc.y += 38;

						thumb_mc.Day_mc.scaleX = thumb_mc.Day_mc.scaleY = 1.18f;

						// The active thumbnail's day badge is offset differently from the others.
						if (dateitemSt == LoginBonusItemStatus.ACTIVE)
						{	thumb_mc.Day_mc.x = -13;
							thumb_mc.Day_mc.y = 170;
						}
						else
						{	thumb_mc.Day_mc.x = -2;
							thumb_mc.Day_mc.y = 179;
						}
					}
					else
					{	thumb_mc.y = 440;

						if (dateitemSt == LoginBonusItemStatus.ACTIVE)
						{	thumb_mc.x = 749;
							thumb_mc.scaleX = thumb_mc.scaleY = 1.09f;
							thumb_mc.Day_mc.scaleX = thumb_mc.Day_mc.scaleY = 1f;
							thumb_mc.Day_mc.y = 163;
						}
						else
						{	thumb_mc.x = 753;
							thumb_mc.scaleX = thumb_mc.scaleY = 1.1f;
							thumb_mc.Day_mc.scaleX = thumb_mc.Day_mc.scaleY = 1.15f;
							thumb_mc.Day_mc.x = 1;
							thumb_mc.Day_mc.y = 161;
						}
					}
				}

				this.mAsset_mc.addChild(thumb_mc);
			}
		}

		private void AddContinuousReward()
		{	ImmutableRewardModel reward = mContinuousLoginBonus.Rewards[0];

			RewardThumbnail thumb_mc = new RewardThumbnail(true);
			thumb_mc.Update(reward);

			thumb_mc.scaleX = thumb_mc.scaleY = 1.1f;
			thumb_mc.x = 133;
			thumb_mc.y = 823;

			this.mAsset_mc.addChild(thumb_mc);
		}


	    private void SetSpecialBannerMaterial(Material newMaterial)
	    {
	        if (mSpecialBanner_mc == null || newMaterial == null)
	        {
	            return;
	        }

	        mSpecialBanner_mc.SetMaterial(newMaterial);

	        mSpecialBanner_mc.width = SPECIAL_BANNER_SIZE_W;
	        mSpecialBanner_mc.height = SPECIAL_BANNER_SIZE_H;


	        if (newMaterial != null)
	        {
	            // Once a material is applied the view unsubscribes, so later image loads cannot
	            // replace or resize the banner.
	            ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
	        }
	    }


	    private void OnImageStore(object sender, ImageStoreEventArgs args)
	    {
	        if (mSpecialBanner_mc == null)
	        {
	            return;
	        }

	        // The store event fires for any image, so only the one matching this bonus's BannerURL
	        // is applied.
	        if (args.Url == mLoginBonus.BannerURL)
	        {
	            SetSpecialBannerMaterial(args.Mat);
	        }
	    }

	}

}
