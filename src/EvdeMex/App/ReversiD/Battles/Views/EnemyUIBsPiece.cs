/*
 * Builds an enemy piece on the battle back stage from a movie clip asset and drives its feedback:
 * aura, confusion, lock and avoid icons, and curse effects. A shared IsPrevented flag links the
 * prevent routines to the aura: while it is set, ShowAura does nothing. The prevent, unprevent and
 * show methods return routines for the caller to run. Destroy clears the aura and confusion
 * overlays before the piece leaves the display list.
 */
using pumpkin.display;
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Presentations;
using UnityEngine;
using EvdeMex.App.ReversiD.Meta;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	internal class EnemyUIBsPiece : MovieClip, IBackStagePiece, ICanPrevent, ICanConfuse, ICanCursed
	{
		readonly AuraDisplay aura;
		readonly ConfusionDisplay confusion;

		MovieClip Icon_lock;
		MovieClip Icon_avoid;

		bool isLock;
		bool IsPrevented;

		GameObject _confuse;

		public EnemyUIBsPiece(MovieClip asset, Region region, string cardUqId, string skillPrimaryUqId)
		{
			this.CardUqId = cardUqId;
			this.SkillUqId_Primary = skillPrimaryUqId;

			// The region value picks the asset's frame, so the enum's numeric values must match
			// the frame numbering in the asset.
			asset.gotoAndStop((int)region);
			addChild(asset);
			aura = new AuraDisplay(asset, true);
			confusion = new ConfusionDisplay(asset, true, new Vector2(25, -10));

			Icon_lock = asset.getChildByName<MovieClip>("lock");
			Icon_avoid = asset.getChildByName<MovieClip>("avoid");
			// Both icons start hidden; Lock and the prevent routines reveal them later.
			Icon_lock.visible = Icon_avoid.visible = false;

			this.IsPrevented = false;
		}

		public string AssetId { get; private set; }

		public string CardUqId { get; private set; }

		public string SkillUqId_Primary { get; private set; }

		public Tribe Tribe { get; private set; }

		public CurseDisplay CurseDisplay { get; private set; }

		public void Destroy()
		{
			HideAura();
			ClearConfusion();
			EvdeMex.App.ReversiD.Utils.UniSWFUtils.RemoveFromDisplayList(this);
		}

		public void AddAuraNameDisplay(SkillNameDisplay disp)
		{
		}

		public IEnumerator BuildTumbnail()
		{
			yield return null;
		}

		public IEnumerator Show(float delay, bool reqPopupAnim, bool withSE)
		{
			// The first sound plays after the delay and the second after the zoom or instant
			// scale, so the second marks the end of the pop-up.
			return Routine.Then(
				delay,
				Routine.Func(() => 
				{
					if (withSE)
					{
						AudioManager.PlayAudioEvent("sfx_btl016");
					}
				}),
				reqPopupAnim ? BasicAnimation.ZoomUp(this, 0.0f, 1.0f, 1.2f, 0.15f, 0.2f) : Routine2.Func(() => { scaleX = scaleY = 1.0f; }),
				Routine.Func(() =>
				{
					if (withSE)
					{
						AudioManager.PlayAudioEvent("sfx_btl001");
					}
				})
			);
		}

		public void ShowAura()
		{
			// The aura stays hidden while the piece is prevented, even if callers keep asking for
			// it.
			if (aura.IsShow || IsPrevented) return;

			aura.Show();
		}

		public void HideAura()
		{
			aura.Hide();
		}

		public IEnumerator Select()
		{
			yield return null;
		}

		public IEnumerator UnSelect()
		{
			yield return null;
		}

		public IEnumerator EternalPrevent()
		{
			if (IsPrevented) return Routine.Empty();
			// The flag is set before the routine runs, so aura requests made during the 2.0 delay
			// are already blocked, and a second call in that window returns an empty routine.
			IsPrevented = true;

			// The icon appears at full alpha, holds for 1.5, then fades from 1 to 0 and hides,
			// while the prevented state stays on.
			return Routine.Then(2.0f,
				Routine.Func(() =>
				{
					Icon_avoid.alpha = 1.0f;
					Icon_avoid.visible = true;
					HideAura();
				}),
				Routine.Wait(1.5f),
				Routine.Tween(
					Tween.Create(1.0f, 0, 0.4f, 0, Easing.easeInOutExpo)
					.OnUpdate(v =>
					{
						Icon_avoid.alpha = v;
					})
					.OnComplete(() => { Icon_avoid.visible = false; })
				)
			);
		}

		public IEnumerator Prevent()
		{
			if (IsPrevented) return Routine.Empty();
			IsPrevented = true;

			// Unlike EternalPrevent, the icon fades in from 0 to 1 and stays shown until
			// UnPrevent.
			return Routine.Then(2.0f,
				Routine.Func(() =>
				{
					Icon_avoid.alpha = 0;
					Icon_avoid.visible = true;
					HideAura();
				}),
				Routine.Tween(
					Tween.Create(0.0f, 1.0f, 0.4f, 0, Easing.easeInOutExpo)
					.OnUpdate(v =>
					{
						Icon_avoid.alpha = v;
					})
					.OnComplete(() => { Icon_avoid.alpha = 1.0f; })
				)
			);
		}

		public IEnumerator UnPrevent()
		{
			if (!IsPrevented) return Routine.Empty();
			// Clearing the flag first lets the ShowAura call inside the routine pass its
			// IsPrevented check.
			IsPrevented = false;

			return Routine.Then(2.0f,
				Routine.Func(() =>
				{
					Icon_avoid.alpha = 1.0f;
					Icon_avoid.visible = true;
					ShowAura();
				}),
				Routine.Tween(
					Tween.Create(1.0f, 0, 0.4f, 0, Easing.easeInOutExpo)
					.OnUpdate(v =>
					{
						Icon_avoid.alpha = v;
					})
					.OnComplete(() => { Icon_avoid.alpha = 0.0f; Icon_avoid.visible = false; })
				)
			);
		}

		public bool IsLock { get { return isLock; } }

		public void Lock(bool useIcon = true)
		{
			if (isLock)
			{
				return;
			}
			isLock = true;
			// With useIcon false the piece is locked but shows no icon; UnLock still hides the
			// icon either way.
			if (useIcon)
			{
				this.Icon_lock.visible = isLock;
			}
		}

		public void UnLock()
		{
			if (!isLock)
			{
				return;
			}
			isLock = false;
			this.Icon_lock.visible = isLock;
		}

		public IEnumerator Confuse()
		{
			return this.confusion.Show();
		}

		public void ClearConfusion()
		{
			this.confusion.Hide();
		}

		public IEnumerator Win()
		{
			yield return null;
		}

		public IEnumerator Lose()
		{
			yield return null;
		}

		public IEnumerator Curse(int curseDamage, int curseAmount)
		{
			// A curse damage of -1 removes the curse: the display goes back to the shared pool and
			// the reference is cleared so a later curse takes a fresh one.
			if (curseDamage == -1)
			{
				return Routine2.Func(() =>
				{
					if (this.CurseDisplay != null)
					{
						BattleObjectPool.CurseMiniPool.Return(this.CurseDisplay);
					}
					this.CurseDisplay = null;
				});
			}
			// The display is taken from the pool once and reused by later curses until a -1 call
			// returns it.
			if (this.CurseDisplay == null)
			{
				this.CurseDisplay = BattleObjectPool.CurseMiniPool.New();
			}
			return this.CurseDisplay.DoEffect(this, curseDamage, this.CardUqId, curseAmount);
		}
	}
}
