/*
 * Animates the experience gain shown after a battle: a counter of gained points, yellow and red
 * progress bars, the current rank and the points left to the next rank. Build must run after
 * construction to create the number displays that ExpTask and UpdateBar write to. ExpTask walks a
 * running total from the old experience to the new one frame by frame. It asks an experience table
 * for each rank's thresholds and passes the results to UpdateBar, which also moves a particle
 * effect to the bar's tip. A full-screen hit area lets a tap skip the count and, when asked, holds
 * the routine until a second tap.
 */
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Meta;
using EvdeMex.App.ReversiD.Presentations;

namespace EvdeMex.App.ReversiD.Views
{
	public class ExpView : DisplayObjectContainer
	{
		protected MovieClip exp_bar;
		protected MovieClip exp_redbar;
		protected MovieClip exp_bluebar;
		protected MovieClip rank;
		protected MovieClip remain;

		protected BitmapFontDisplay expDisp;
		protected BitmapFontDisplay rankDisp;
		protected BitmapFontDisplay remainDisp;

		protected DisplayObjectContainer rankDispContainer;

		public ExpView(MovieClip asset)
		{
			// The asset's position moves onto this container and the asset is reset to the origin,
			// so scaling in Hide happens around the asset's original placement point.
			var pos = new Vector2(asset.x, asset.y);
			asset.x = 0;
			asset.y = 0;
			addChild(asset);

			x = pos.x;
			y = pos.y;

			asset.mouseEnabled = asset.mouseChildrenEnabled = false;

			exp_bar = asset.getChildByName<MovieClip>("bar").getChildByName<MovieClip>("yellow");
			exp_bar.scaleX = 0;

			exp_redbar = asset.getChildByName<MovieClip>("bar").getChildByName<MovieClip>("red");
			exp_redbar.scaleX = 0;

			exp_bluebar = asset.getChildByName<MovieClip>("bar").getChildByName<MovieClip>("blue");
			exp_bluebar.scaleX = 0;

			rank = asset.getChildByName<MovieClip>("rank");
			remain = asset.getChildByName<MovieClip>("remain");
			remain.visible = false;
		}

		public virtual IEnumerator Build()
		{
			DisplayObjectContainer expDispContainer = new DisplayObjectContainer();
			expDispContainer.y = -135;

			expDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.CENTER, 1f);
			expDisp.Size = 135;
			expDisp.Num = 0;

			rankDispContainer = new DisplayObjectContainer();
			rankDispContainer.y = 42f;
			rankDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT);
			rankDisp.Size = 85;
			rankDisp.Num = 1;
			// The number is offset by the container's y, so it still sits at the rank clip's
			// origin while zoom scaling pivots 42 units lower.
			rankDisp.y = -rankDispContainer.y;
			rankDispContainer.addChild(rankDisp);

			remainDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED164, Align.LEFT);
			remainDisp.Size = 85;
			remainDisp.Num = 0;
			// The number is left-aligned, so subtracting its width keeps its right edge at x 430.
			remain.x = 430f - remainDisp.width;
			remain.visible = true;

			expDispContainer.addChild(expDisp);
			rank.addChild(rankDispContainer);
			remain.addChild(remainDisp);

			this.addChild(expDispContainer);

			yield return null;
		}

		public IEnumerator Hide()
		{
			float currentScale = this.scaleX;

			return Tween.Create(currentScale, 0, 0.4f, 0, Easing.easeInBack)
			.OnUpdate(v =>
			{
				this.scaleX = this.scaleY = v;
			})
			.OnComplete(() =>
			{
				UniSWFUtils.RemoveFromDisplayList(this);
			})
			.ToRoutine();
		}

		public IEnumerator ExpTask(RankUpInfo rankup, bool reqWaitTap = true)
		{
			bool animEnd = false;

			var hitArea = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");
			hitArea.mouseChildrenEnabled = false;
			hitArea.name = "expHit";
			hitArea.width = Screen.width;
			hitArea.height = Screen.height;
			UniSWFUtils.StageRef.addChild(hitArea);

			// A tap during the count sets animEnd, which stops the loop and jumps to the final bar
			// state.
			hitArea.addEventListener(MouseEvent.MOUSE_DOWN, e =>
			{
				hitArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
				animEnd = true;
			});

			//パーティクルの非同期ローディングだけ先にやっとく
			var request = AssetBundleUtils.LoadBattleParticle("ExpStar", true);
			while (request.keepWaiting) yield return null;

			GameObject go = UnityUtils.CreateParticle(request.GetAsset<GameObject>(), 16);
			OverlayParticlesCamera.AddGameObject(go, GetBarPos());
			OverlayParticlesCamera.SetGoLocation(go, GetBarPos());

			ParticleSystem p = go.GetComponent<ParticleSystem>();

			ParticleSystem.EmissionModule emission = p.emission;
			emission.enabled = false;

			ExpTable table = new ExpTable(rankup);

			int destRank = rankup.Rank_After;
			int head = rankup.EXP_Before;
			int destEXP = rankup.EXP_After;
			int aquiredExp = destEXP - head;


			if (rankup.Rank_Before < 3 && rankup.Rank_After >= 3)
			{
				//valid user
				SDKWrapper.Instance.LogEvents("ican_valid_user", string.Empty, 0);
			}

			if ((rankup.Rank_Before - rankup.Rank_After) < 0)
			{
				Debug.Log("Level up: " + rankup.Rank_After);
				SDKWrapper.Instance.LogEvents("ican_level", string.Empty, rankup.Rank_After);
			}

			int prevExp = 0;
			int nextExp = 0;

			//ここに初期化いれたらおかしくなるかもしれない
			if (destRank == rankup.MaxRank)
			{
				prevExp = table.RankToNextExp(destRank - 2);
				nextExp = table.RankToNextExp(destRank - 1);
			}
			else
			{
				prevExp = table.RankToNextExp(destRank - 1);
				nextExp = table.RankToNextExp(destRank);
			}
			// Fraction of the final rank's span that the new total reaches; the red bar shows it
			// only once the walk is in the destination rank.
			float lastPer = (float)(destEXP - prevExp) / (nextExp - prevExp);

			float dx = 0;

			while (head < destEXP && !animEnd)
			{
				int currentRank = table.ExpToRank(head);

				int prevRankExp = table.RankToNextExp(currentRank - 1);
				int nextRankExp = table.RankToNextExp(currentRank);
				int cur = head - prevRankExp;
				int len = nextRankExp - prevRankExp;
				float per = (float)cur / len;

				int left = nextRankExp - head;

				float per_curExp_div_aquired = (float)(head - rankup.EXP_Before) / aquiredExp;

				UpdateBar(
					aquiredExp,
					per,
					per_curExp_div_aquired,
					currentRank == destRank ? lastPer : 1f,
					left,
					currentRank,
					p

				);

				// The step is slow at both ends and fastest in the middle: with 1000 gained, max
				// is 30 and min 3, so the step is 3 at the start and would be 33 halfway, which is
				// clamped to 30.
				float max = aquiredExp * 0.03f;
				float min = Mathf.Max(1, max * 0.1f);

				float acc = Mathf.Sin(Mathf.PI * per_curExp_div_aquired) * max + min;
				dx = Mathf.Clamp(acc, min, max);

				// Advancing at least one point per frame makes the loop end even when the step
				// rounds to zero.
				head = Mathf.Max(head + 1, Mathf.RoundToInt(head + dx));

				yield return null;
			}

			// This final call applies the end state whether the loop ran to the end or was cut
			// short by a tap.
			UpdateBar(aquiredExp, lastPer, 1f, lastPer, nextExp - destEXP, destRank, p);


			hitArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);

			// Without a wait the hit area goes straight away; otherwise the listener is swapped
			// for one that removes it and ends the wait on the next tap.
			if (!reqWaitTap)
			{
				UniSWFUtils.RemoveFromDisplayList(hitArea);
				yield break;
			}

			bool waitTap = true;

			hitArea.addEventListener(MouseEvent.MOUSE_DOWN, e =>
			{
				hitArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
				UniSWFUtils.RemoveFromDisplayList(hitArea);
				waitTap = false;
			});

			while (waitTap) yield return null;
		}

		void UpdateBar(int aquiredExp, float per_curExp_div_destExp, float per_curExp_div_aquired, float per_curExp_div_len, int left, int currentRank, ParticleSystem p)
		{
			var emission = p.emission;

			exp_bar.scaleX = per_curExp_div_destExp;
			exp_redbar.scaleX = per_curExp_div_len;

			// A rank change pops the rank number from scale 3 down to 1 and turns emission off.
			if (rankDisp.Num != currentRank)
			{
				rankDisp.Num = currentRank;
				Tween.Create(3f, 1, 0.2f, 0, Easing.easeOutExpo)
				.OnUpdate(s =>
				{
					rankDispContainer.scaleX = rankDispContainer.scaleY = s;
				}).Play();
				emission.enabled = false;
			}

			var prevPos = p.transform.position;

			OverlayParticlesCamera.SetGoLocation(p.gameObject, GetBarPos());

			// Particles are emitted only when the tip moved less than 0.5, so a big jump, such as
			// the bar restarting at a new rank, leaves no trail that frame.
			emission.enabled = Vector3.Distance(prevPos, p.transform.position) < 0.5f;

			if (remainDisp.Num != left)
			{
				remainDisp.Num = left;
				remain.x = 430f - remainDisp.width;
			}
			// The counter shows the gained points scaled by the fraction passed in: 1000 gained at
			// 0.25 shows 250.
			expDisp.Num = Mathf.RoundToInt(aquiredExp * per_curExp_div_aquired);
		}

		protected Vector2 GetBarPos()
		{
			// The bar's width follows its scaleX, so this point tracks the fill's right end in
			// global coordinates.
			return exp_bar.parent.localToGlobal(new Vector2(exp_bar.x + exp_bar.width, exp_bar.y));
		}
	}
}
