/*
 * Shows the class-match points gained or lost. The constructor shifts and hides parts of the
 * inherited exp plate, and Build adds a gold point counter with a pt suffix and a red
 * remaining-points number. ClassMatchPointTask then animates the bar, counter and a star particle
 * frame by frame from the old point total toward a target. When the class changes, the task runs
 * in two calls: the first stops at the class boundary and the second, with toClassChange false,
 * continues from it. A full-screen hit area lets a tap skip to the end state and, optionally,
 * close the wait.
 */
using System;
using System.Collections;
using Debug = UnityEngine.Debug;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views {
  public class ClassMatchExpView : ExpView {

    /// <summary>
    /// Offset moving the plate parts down, 250 on tablets and 150 otherwise; Build reuses it for
    /// the counter's y so the counter lines up with the moved bar.
    /// </summary>
    private readonly float PLATE_MARGIN = UnityUtils.IsTablet ? 250 : 150;

    public ClassMatchExpView(MovieClip asset) : base(asset) {

      var exp_mc = asset.getChildByName<MovieClip>("label_exp");
      exp_mc.visible = false;
      var label = asset.getChildByName<MovieClip>("labelGetPoint");
      label.y += PLATE_MARGIN;
      var bar = asset.getChildByName<MovieClip>("bar");
      bar.y += PLATE_MARGIN;
      // remain stays hidden until Build has created the number it shows.
      remain.y += PLATE_MARGIN;
      remain.visible = false;
      rank.visible = false;

      // The view takes no input; taps go to the stage-level hit area made in ClassMatchPointTask.
      asset.mouseEnabled = asset.mouseChildrenEnabled = false;
    }

    public override IEnumerator Build() {
      var expDispContainer = new DisplayObjectContainer();
      expDispContainer.x = 82.825f;
      expDispContainer.y = PLATE_MARGIN - 40.0f;

      expDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.RIGHT, 1f);
      expDisp.Size = 165.65f;
      var label_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT, 1f);
      label_mc.String = "pt";
      expDisp.AddLabel(label_mc);
      expDisp.Label.scaleX = expDisp.Label.scaleY = 0.85f;
      label_mc.x = 12f;
      label_mc.y = 25f;

      remainDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED164, Align.LEFT, 0.9f);
      remainDisp.Size = 85f;
      remainDisp.Num = 0;
      // Right-aligns the number at x 430; UpdateBar repeats this whenever the number's width can
      // change.
      remain.x = 430 - remainDisp.width;
      remain.visible = true;
      expDispContainer.addChild(expDisp);

      rank.addChild(rankDispContainer);
      remain.addChild(remainDisp);

      this.addChild(expDispContainer);
      yield return null;
    }

    public IEnumerator ClassMatchPointTask(ClassMatchRegistDTO classup, bool reqWaitTap = true, bool toClassChange = true) {
      bool animEnd = false;

      var hArea = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");
      hArea.mouseChildrenEnabled = false;
      hArea.name = "expHit";
      hArea.width = Screen.width;
      hArea.height = Screen.height;
      UniSWFUtils.StageRef.addChild(hArea);
      // A tap during the animation sets animEnd, which ends the loop early so the final UpdateBar
      // jumps straight to the end state.
      hArea.addEventListener(MouseEvent.MOUSE_DOWN, (e) => {
        hArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
        animEnd = true;
      });

      var request = AssetBundleUtils.LoadBattleParticle("ExpStar", true);
      while (request.keepWaiting) yield return null;

      GameObject go = UnityUtils.CreateParticle(request.GetAsset<GameObject>(), 16, 0f);
      OverlayParticlesCamera.AddGameObject(go, GetBarPos());
      OverlayParticlesCamera.SetGoLocation(go, GetBarPos());
      ParticleSystem p = go.GetComponent<ParticleSystem>();
      var emission = p.emission;
      // Emission starts off; UpdateBar turns it on only while the particle keeps up with the bar.
      emission.enabled = false;

      var head = classup.ClassPoint_Before;
      var head_start = head;
      // When the class changes, the first phase stops at the boundary: the next class's start
      // point when rising, or the current class's start point when falling.
      var destPoint = classup.IsIncrease ? (!classup.IsClassChange ? classup.ClassPoint_After : classup.NextClassFromPoint_Before.Value) : (!classup.IsClassChange ? classup.ClassPoint_After : classup.ClassFromPoint_Before);
      var aquiredPoint = destPoint - head;
      var aquiredPoint_tmp = aquiredPoint;

      // Second phase, for example before 950, next class from 1000, after 1030: head starts at
      // 1000 and destPoint is 1030. aquiredPoint is the full 80 so the counter keeps counting from
      // 50, while aquiredPoint_tmp is the 30 left to animate.
      if(!toClassChange) {
        head = classup.IsIncrease ? (
          !classup.NextClassFromPoint_Before.HasValue ?
          classup.ClassPoint_After : classup.NextClassFromPoint_Before.Value) :
          classup.ClassFromPoint_Before;
        head_start = head;
        destPoint = classup.ClassPoint_After;
        aquiredPoint = classup.ClassPoint_After - classup.ClassPoint_Before;
        aquiredPoint_tmp = destPoint - head;
      }

      int prevPoint = 0;
      int? nextPoint = 0;

      // A promotion battle measures the bar within the pre-battle class and overrides the target
      // with that class's upper bound.
      if(classup.PromotionBattle) {
        prevPoint = classup.ClassFromPoint_Before;
        nextPoint = classup.NextClassFromPoint_Before;
        destPoint = nextPoint.Value;
      }else {
        prevPoint = classup.ClassFromPoint_After;
        nextPoint = classup.NextClassFromPoint_After;
      }

      // With no next class, the target itself serves as the bar's upper end.
      if(!nextPoint.HasValue) nextPoint = destPoint;

      float div_len = 1;
      float lastPer = 1;
      // bar
      if (toClassChange) {
        // div_len is the red or blue bar's length. lastPer is the grey bar's final fill. When
        // rising into a new class in the first phase, both are 1, a full bar.
        div_len = (classup.IsIncrease) ?
        (classup.IsClassChange ? 1 : ((float)(destPoint - prevPoint) / (nextPoint - prevPoint).Value)):(
          classup.NextClassFromPoint_Before.HasValue ? ((float)(head_start - classup.ClassFromPoint_Before) / (classup.NextClassFromPoint_Before - classup.ClassFromPoint_Before).Value) : 1);
        lastPer = classup.IsIncrease ? (classup.IsClassChange ? 1 : ((float)(destPoint - prevPoint) / (nextPoint - prevPoint).Value)) : (classup.IsClassChange ? 0 : ((float)(destPoint - prevPoint) / (nextPoint - prevPoint).Value));
      }
      else {
        div_len = (classup.IsIncrease) ?
        ((float)(destPoint - prevPoint) / (nextPoint - prevPoint).Value) : 1;
        lastPer = (float)(destPoint - prevPoint) / (nextPoint - prevPoint).Value;
      }

      float dx = 0.0f;
      // Despite its name, this is true while head still has to move toward destPoint.
      var hasReached = classup.IsIncrease ? head < destPoint : head > destPoint;
      while (hasReached && !animEnd) {
        var prevClassPoint   = classup.PrevTierPoint(head);
        var nextClassPoint   = (classup.NextTierPoint(head).HasValue ? classup.NextTierPoint(head).Value : destPoint);
        var cur              = (head - prevClassPoint);
        var len              = (nextClassPoint - prevClassPoint);
        float per            = (float)cur / (float)len;
        var left             = (nextClassPoint - head);
        var per2             = (float)(head - classup.ClassPoint_Before) / (float)aquiredPoint;
        var per2_tmp         = (float)(head - head_start) / (float)aquiredPoint_tmp;

        // In a falling second phase, head starts exactly at ClassFromPoint_Before, so the first
        // frame's bar update is skipped.
        if(toClassChange || (classup.IsIncrease || head != classup.ClassFromPoint_Before))
          UpdateBar(aquiredPoint, per, per2, !toClassChange && !classup.IsIncrease && cur == 0 ? 0 : div_len, left, p, classup.IsIncrease);

        // Speed eases in and out along a sine of phase progress. For example, a gain of 200 gives
        // max 6 and min 1, so the step grows from 1 point a frame to 6 at mid-phase and back.
        float max = aquiredPoint * 0.03f;
        float min = classup.IsIncrease ? Mathf.Max(1f, max * 0.1f) : Mathf.Min(-1f, max * 0.1f);
        float acc = Mathf.Sin(3.14159265f * per2_tmp) * max + min;
        dx = Mathf.Clamp(acc, min, max);
        int prehead = head;
        head = Mathf.RoundToInt(head + dx);
        // If rounding leaves head unchanged, it is moved by one so the loop advances.
        if(prehead == head) { head++; }
        hasReached = classup.IsIncrease ? head < destPoint : head > destPoint;
        yield return null;
      }

      // Remaining points to the next tier after destPoint, or 0 when none exists or the first
      // phase has just reached a new class.
      int remain = (!classup.NextTierPoint(destPoint).HasValue || toClassChange && classup.IsIncrease && classup.IsClassChange) ? 0 : (classup.NextTierPoint(destPoint).Value - destPoint);
      // per2 of 1 makes the counter show the whole aquiredPoint, whatever frame the loop stopped
      // on.
      UpdateBar(aquiredPoint, lastPer, 1, lastPer, remain, p, classup.IsIncrease);

      hArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
      // Without reqWaitTap, the hit area is removed at once; otherwise the coroutine stays alive
      // until one more tap removes it.
      if (!reqWaitTap) {
        UniSWFUtils.RemoveFromDisplayList(hArea);
        yield break;
      }
      bool waitTap = true;
      hArea.addEventListener(MouseEvent.MOUSE_DOWN, (e) => {
        hArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
        UniSWFUtils.RemoveFromDisplayList(hArea);
        waitTap = false;
      });
      while (waitTap) yield return null;
    }

    public IEnumerator UpdateBarInClassDown(ClassMatchRegistDTO classup) {
      // Distance from the current points down to the class's start point, which is zero or
      // negative when the class's start point is below the current points.
      int aquire = classup.ClassFromPoint_Before - classup.ClassPoint_Before;
      return Routine2.Func(()=>{
        OneTimeUpdateBar(aquire, 1f, 0);
      });
    }

    /// <summary>
    /// バーの状態更新・エフェクトの終了チェック
    /// </summary>
    /// <param name="aquiredPoint">取得ポイント</param>
    /// <param name="per_curPoint_div_destPoint">セグメントの現在値の線分を、取得ポイントの線分で割ったもの</param>
    /// <param name="per_curPoint_div_len">セグメントの現在値の線分を、セグメントの経験点線分で割ったもの</param>
    /// <param name="left">レベルアップまでの残りポイント</param>
    private void UpdateBar(int aquiredPoint, float per_curPoint_div_destPoint, float per_curPoint_div_aquired, float per_curPoint_div_len, int left, ParticleSystem p, bool isIncrease) {
      var emission = p.emission;
      // Receives the position within the current tier, not the whole gain.
      exp_bar.scaleX = per_curPoint_div_destPoint;
      if(isIncrease)
        exp_redbar.scaleX = per_curPoint_div_len;
      else exp_bluebar.scaleX = per_curPoint_div_len;

      var old_location = p.transform.position;
      OverlayParticlesCamera.SetGoLocation(p.gameObject, GetBarPos());
      // The particle emits only if the bar moved it less than 0.5 units since the last frame. A
      // jump, such as a wrap to a new tier, stops emission for that frame.
      emission.enabled = (Vector3.Distance(old_location, p.transform.position) < 0.5f);
      if (remainDisp.Num != left) {
        remainDisp.Num = left;
        remain.x = 430 - remainDisp.width;
      }
      // The counter is the gain scaled by progress; for example, 80 × 0.625 shows 50.
      expDisp.Num = Mathf.RoundToInt(aquiredPoint * per_curPoint_div_aquired);
    }

    private void OneTimeUpdateBar(int aquiredPoint, float per_curPoint_div_destPoint, int left) {
      // Clears both delta bars and sets the grey bar, the remaining number and the counter
      // directly, with no animation or particle.
      exp_redbar.scaleX = 0f;
      exp_bluebar.scaleX = 0f;
      exp_bar.scaleX = per_curPoint_div_destPoint;
      remainDisp.Num = left;
      remain.x = 430 - remainDisp.width;
      expDisp.Num = aquiredPoint;
    }
  }
}
