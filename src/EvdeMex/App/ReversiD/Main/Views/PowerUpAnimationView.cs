/*
 * Plays the animation that reveals a card power-up result, and also provides the status panel for
 * choosing power-up materials. PowerUpAnimationView builds its layers in its constructor, then
 * StartAnimation runs a serial coroutine of steps: the before card appears, materials spiral in,
 * the character is revealed, then degree, failure, level-up and skill panels, and finally teardown
 * plus the completion callback. Each step puts a skip button on one shared area and loops until a
 * local flag is set, either by the sub-view's completion callback or by a tap.
 * PowerUpAnimationViewMaterials starts one PowerUpAnimationViewMaterial per card on the same
 * spiral with staggered delays, and a particle in the 3D back layer follows each one.
 * PowerUpMaterialsStatusView is a separate panel with complete and clear buttons and a status
 * body, and its board base frame follows the target card's tribe.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	// PowerUpAnimationView ==============================
	public class PowerUpAnimationView : AppDisplayObjectContainer
  {
    /// <summary>
    /// Card as it was before the power-up: its AssetId picks the character shown and its MaxLevel
    /// decides whether the level-up step shows anything.
    /// </summary>
    private ReversiD.Common.Essentials.ImmutableCardModel mBeforeCard;
    /// <summary>
    /// Result data that decides which steps have content: degree, level values, skill level-ups.
    /// </summary>
    private ImmutablePowerUpResultModel mPowerUpResult;
    private List<ReversiD.Common.Essentials.ImmutableCardModel> mMaterials;
    /// <summary>
    /// Called once, from SkipAnimation, which runs as the last step of the serial routine.
    /// </summary>
    private Action<PowerUpAnimationView> mCompleteCallback;
    /// <summary>
    /// Kept so Destroy can stop the sequence and no step runs against views that have been removed.
    /// </summary>
    private Routine mAnimationRoutine;

    private PowerUpViewLevelUp mLevelUp_mc;
    private PowerUpViewLevelUpSkill mLevelUpSkill_mc;
    private PowerUpViewLevelUpSkillFailure mLevelUpSkillFailure_mc;
    private PowerUpViewDegree mDegree_mc;
    private PowerUpAnimationViewMaterials mMaterials_mc;
    private AppDisplayObjectContainer mBeforeCard_mc;
    private CardThumbnail mCardThumb_mc;
    private CharacterView mCharacter_mc;
    /// <summary>
    /// Every CreateSkipButton call attaches its button to this one area, and each step destroys its
    /// button before returning.
    /// </summary>
    private BackgroundView mSkipButtonArea_mc;
    /// <summary>
    /// Created in ShowBeforeCard, destroyed in ShowAfterCard, and destroyed again by
    /// RemoveAllViews.
    /// </summary>
    private GameObject mBackEffect_go;
    /// <summary>
    /// Lives on CameraHelper.Back2DStage rather than inside this container, so Destroy has to
    /// detach it from its parent explicitly.
    /// </summary>
    private MovieClip mMagicBg_mc;
    // == LifeCycle

    public PowerUpAnimationView(ReversiD.Common.Essentials.ImmutableCardModel beforeCard, List<ReversiD.Common.Essentials.ImmutableCardModel> materials, ImmutablePowerUpResultModel result)
    {
      this.mBeforeCard = beforeCard;
      this.mMaterials = materials;
      this.mPowerUpResult = result;
      // Children are built here, so the view is fully laid out but invisible (alpha 0 layers)
      // before StartAnimation is called.
      this.AddChidlren();
      // These three global switches are reversed in Destroy, so every view that is constructed
      // must be destroyed to restore the cameras and the main background.
      CameraHelper.Activate3Ds(true);
      CameraHelper.ActivateBack2D(true);
      MainScene.Instance.HiddenBackground = true;
    }

    public override void Destroy()
    {
      CameraHelper.Activate3Ds(false);
      CameraHelper.ActivateBack2D(false);
      MainScene.Instance.HiddenBackground = false;
      RemoveAllViews();
      // Stops the sequence, so that the completion callback cannot run after teardown.
      UnityUtils.StopCoroutine(mAnimationRoutine);
      mAnimationRoutine = null;
      if (mMagicBg_mc != null)
      {
        mMagicBg_mc.parent.removeChild(mMagicBg_mc);
      }
      base.Destroy();
    }

    // == Public

    public void StartAnimation(Action<PowerUpAnimationView> completeCallback)
    {
      this.mCompleteCallback = completeCallback;
      // The steps run strictly one after another because each loops until it is done. A step with
      // nothing to show finishes on its first frame. The failure step comes before the level-up
      // step so that AddLevelUp's call to RemoveLevelUpSkillFailure clears the failure panel.
      this.mAnimationRoutine = Routine.Serial(
        Routine.Wait(0.1f),
        ShowBeforeCard(),
        ShowAfterCard(),
        ShowDegree(),
        ShowLevelUpSkillFailure(),
        ShowLevelUp(),
        ShowLevelUpSkill(),
        ShowLevelUpComboSkill(),
        Routine.Func(() =>
        {
          // The final step removes all child views and reports completion. It does not call
          // Destroy, so cameras, background and the magic square stay as they are until Destroy
          // runs.
          this.SkipAnimation();
        })
      );
      UnityUtils.StartCoroutine(this.mAnimationRoutine);
    }

    // == AddChildren

    private void AddChidlren()
    {
      // The later Add methods attach to mAsset_mc, so the asset clip has to be added first.
      AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpAnimationView"));
      this.AddMagicBg();
      this.AddSkipButtonArea();
      this.AddBeforeCard();
      this.AddCharacterView();
    }

    private void AddMagicBg()
    {
      this.mMagicBg_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CHARACTER, "MagicSquare");
      CameraHelper.Back2DStage.addChild(this.mMagicBg_mc);
      // Scaled to 1.2 times the maximum layout scale and centred on the stage. It stays at alpha 0
      // until ShowBeforeCard sets it to 1.
      Scale(this.mMagicBg_mc, LayoutUtils.MAX_SCALE * 1.2f);
      this.mMagicBg_mc.x = LayoutUtils.STAGE_W * 0.5f;
      this.mMagicBg_mc.y = LayoutUtils.STAGE_H * 0.5f;
      this.mMagicBg_mc.alpha = 0f;
    }

    private void AddBeforeCard()
    {
      this.mBeforeCard_mc = new AppDisplayObjectContainer();
      mAsset_mc.addChild(this.mBeforeCard_mc);
      this.mBeforeCard_mc.x = LayoutUtils.STAGE_W * 0.5f;
      this.mBeforeCard_mc.y = LayoutUtils.STAGE_H * 0.5f;
      this.mCardThumb_mc = CardThumbnail.Create(null, false, false);
      this.mCardThumb_mc.Update(this.mBeforeCard, CardSort.GETTIME, 0f);
      this.mCardThumb_mc.StatusHidden = true;
      this.mBeforeCard_mc.addChild(this.mCardThumb_mc);
      Scale(this.mCardThumb_mc, LayoutUtils.MIN_SCALE * 2f);
      // Offsets the thumbnail by half its scaled size so it is centred on the container's origin,
      // which sits at the stage centre; with scaleX 2 the offset is -170 * 2 * 0.5 = -170. The y
      // offset also uses scaleX, which relies on uniform scaling.
      this.mCardThumb_mc.x = -170f * this.mCardThumb_mc.scaleX * 0.5f;
      this.mCardThumb_mc.y = -170f * this.mCardThumb_mc.scaleX * 0.5f;
      // Hidden until ShowBeforeCard fades it in and scales it down from 4 to 1.
      this.mBeforeCard_mc.alpha = 0f;
    }

    private void AddSkipButtonArea()
    {
      this.mSkipButtonArea_mc = new BackgroundView(0f, true);
      this.addChild(this.mSkipButtonArea_mc);
    }
    /// <summary>
    /// The field is not cleared, so a second call tries to remove the same child again.
    /// </summary>
    private void RemoveSkipButtonArea()
    {
      if (this.mSkipButtonArea_mc != null)
      {
        this.removeChild(this.mSkipButtonArea_mc);
      }
    }

    private void AddMaterials(Action startCallback, Action completeCallback)
    {
      // The materials start animating as soon as they are created. The start callback fires when
      // the first material arrives and the complete callback fires when the last one arrives.
      this.mMaterials_mc = new PowerUpAnimationViewMaterials(this.mMaterials);
      this.mMaterials_mc.StartAnimation(
        (PowerUpAnimationViewMaterials sender) =>
        {
          startCallback();
        },
        (PowerUpAnimationViewMaterials sender) =>
        {
          completeCallback();
        });
      this.mAsset_mc.addChild(this.mMaterials_mc);
    }
    private void RemoveMaterials()
    {
      if (this.mMaterials_mc != null)
      {
        this.mMaterials_mc.Destroy();
        this.mAsset_mc.removeChild(this.mMaterials_mc);
        this.mMaterials_mc = null;
      }
    }

    private void AddCharacterView()
    {
      this.mCharacter_mc = new CharacterView();
      // This coroutine is started on its own rather than in mAnimationRoutine, so Destroy does not
      // stop it.
      UnityUtils.StartCoroutine(this.mCharacter_mc.Show(this.mBeforeCard.AssetId, false));
      mAsset_mc.addChild(this.mCharacter_mc);
      this.mCharacter_mc.ResizeToScreenSize(1f);
      this.mCharacter_mc.y = LayoutUtils.STAGE_H * 0.5f;
      this.mCharacter_mc.alpha = 0f;
    }

    private void AddLevelUp(Action completeCallback)
    {
      // Clears the failure panel so that only one result panel is visible at a time.
      this.RemoveLevelUpSkillFailure();
      this.mLevelUp_mc = new PowerUpViewLevelUp(this.mPowerUpResult.Level, this.mPowerUpResult.EXPProgress, this.mPowerUpResult.NextLevelEXP, () =>
      {
        completeCallback();
      });
      mAsset_mc.addChild(this.mLevelUp_mc);
      this.mLevelUp_mc.StartAnimation();
    }
    private void RemoveLevelUp()
    {
      if (this.mLevelUp_mc != null)
      {
        this.mLevelUp_mc.Destroy();
        this.mAsset_mc.removeChild(this.mLevelUp_mc);
        this.mLevelUp_mc = null;
      }
    }

    private void AddLevelUpSkill(ImmutableBeforeAfterModel<int> skillLevel, bool isCombo, Action completeCallback)
    {
      // All three result panels are cleared, including an earlier skill panel, so the combo-skill
      // panel replaces the primary-skill one.
      this.RemoveLevelUp();
      this.RemoveLevelUpSkill();
      this.RemoveLevelUpSkillFailure();
      this.mLevelUpSkill_mc = new PowerUpViewLevelUpSkill(skillLevel, isCombo, () =>
        {
          completeCallback();
        });
      mAsset_mc.addChild(this.mLevelUpSkill_mc);
      this.mLevelUpSkill_mc.StartAnimation();
    }
    private void RemoveLevelUpSkill()
    {
      if (this.mLevelUpSkill_mc != null)
      {
        this.mLevelUpSkill_mc.Destroy();
        this.mAsset_mc.removeChild(this.mLevelUpSkill_mc);
        this.mLevelUpSkill_mc = null;
      }
    }

    private void AddLevelUpSkillFailure(Action completeCallback)
    {
      this.RemoveLevelUp();
      this.RemoveLevelUpSkill();
      this.mLevelUpSkillFailure_mc = new PowerUpViewLevelUpSkillFailure(() =>
      {
        completeCallback();
      });
      mAsset_mc.addChild(this.mLevelUpSkillFailure_mc);
      this.mLevelUpSkillFailure_mc.StartAnimation();
    }
    private void RemoveLevelUpSkillFailure()
    {
      if (this.mLevelUpSkillFailure_mc != null)
      {
        this.mLevelUpSkillFailure_mc.Destroy();
        this.mAsset_mc.removeChild(this.mLevelUpSkillFailure_mc);
        this.mLevelUpSkillFailure_mc = null;
      }
    }

    /// <summary>
    /// No StartAnimation call is made here. ShowDegree ends when this callback fires or the player
    /// taps.
    /// </summary>
    private void AddSuccessDegree(Action completeCallback)
    {
      this.mDegree_mc = new PowerUpViewDegree(this.mPowerUpResult.SuccessDegree, this.mPowerUpResult.Coefficient, () =>
      {
        completeCallback();
      });
      mAsset_mc.addChild(this.mDegree_mc);
    }
    private void RemoveSuccessDegree()
    {
      if (this.mDegree_mc != null)
      {
        this.mDegree_mc.Destroy();
        this.mAsset_mc.removeChild(this.mDegree_mc);
        this.mDegree_mc = null;
      }
    }

    /// <summary>
    /// Only the thumbnail is destroyed; the mBeforeCard_mc container stays in mAsset_mc.
    /// </summary>
    private void RemoveBeforeCard()
    {
      if (this.mCardThumb_mc != null)
      {
        this.mCardThumb_mc.Destroy();
        this.mCardThumb_mc = null;
      }
    }

    /// <summary>
    /// Runs once from SkipAnimation and again from Destroy. The helpers that null their field do
    /// nothing on the second call.
    /// </summary>
    private void RemoveAllViews()
    {
      this.RemoveBeforeCard();
      this.RemoveMaterials();
      this.RemoveLevelUp();
      this.RemoveSuccessDegree();
      this.RemoveSkipButtonArea();
      this.RemoveLevelUpSkill();
      this.RemoveLevelUpSkillFailure();
      UnityEngine.Object.Destroy(this.mBackEffect_go);
    }

    // == Animation

    private IEnumerator ShowBeforeCard()
    {
      // A tap sets both flags. isSkip also lets the step bypass the materials spiral and the pause
      // that follows it.
      var isSkip = false;
      var isDone = false;
      var btn = this.CreateSkipButton(() =>
      {
        isSkip = true;
        isDone = true;
      });

      AudioManager.PlayAudioEvent("sfx_sys037");
      this.FadeIn(this.mBeforeCard_mc, 0.7f, 0f, false, "linear");
      this.Scale(this.mBeforeCard_mc, 4f);
      this.ScaleTo(this.mBeforeCard_mc, 1f, 0.4f, 0f, false, "easeInOutExpo");
      this.mMagicBg_mc.alpha = 1f;

      yield return new WaitForSeconds(0.7f);

      this.mBackEffect_go = ParticleFactory.CreatePowerUpBeforeBack(CameraHelper.Back3DLayer);

      AudioManager.PlayAudioEvent("sfx_sys039");

      yield return new WaitForSeconds(0.1f);

      // Checked 0.8 seconds in, so a tap during the intro skips the materials entirely.
      if (!isSkip)
      {
        AudioManager.PlayAudioEvent("sfx_sys038");
        this.AddMaterials(() => { },
          () =>
          {
            isDone = true;
          });

        // Waits for the last material to arrive or for a tap. After a tap the materials keep
        // animating until ShowAfterCard removes them.
        while (!isDone)
        {
          yield return null;
        }

        // Adds a 0.7 second pause after the materials land, but only when the player did not tap.
        if (!isSkip)
        {
          yield return new WaitForSeconds(0.7f);
        }
      }
      else
      {
        isDone = true;
      }

      btn.Destroy();

      yield return null;
    }

    private IEnumerator ShowAfterCard()
    {
      // Removes the materials and the back effect whether or not they finished, because an earlier
      // tap can leave them running.
      this.RemoveMaterials();
      UnityEngine.Object.Destroy(this.mBackEffect_go);

      yield return new WaitForSeconds(0.1f);

      var isDone = false;
      var btn = this.CreateSkipButton(() =>
      {
        isDone = true;
      });

      this.FadeOut(this.mBeforeCard_mc, 0.1f, 0f, false, "linear");
      // Chain: the card shrinks to 0 over 0.1 s, then the degree sound plays and the character
      // zooms out over 0.2 s, then the step is done. A tap ends the step early, but the tweens
      // keep running.
      this.ScaleTo(this.mBeforeCard_mc, 0f, 0.1f, 0f, false, "easeInExpo").OnComplete(() =>
      {
        PlayPowerUpSE(mPowerUpResult.SuccessDegree);
        this.mCharacter_mc.ZoomOut(0.2f, 0f).OnComplete(() =>
          {
            isDone = true;
          });
      });

      while (!isDone)
      {
        yield return null;
      }

      btn.Destroy();

      yield return null;
    }
    /// <summary>
    /// Maps the degree to a sound. FAILURE and any other value not listed play nothing.
    /// </summary>
    private static void PlayPowerUpSE(PowerUpDegree degree)
    {
      switch (degree)
      {
        case PowerUpDegree.NORMAL:
          {
            AudioManager.PlayAudioEvent("sfx_sys029");
            break;
          }
        case PowerUpDegree.SUCCESS:
          {
            AudioManager.PlayAudioEvent("sfx_sys030");
            break;
          }
        case PowerUpDegree.EXCELLENT:
          {
            AudioManager.PlayAudioEvent("sfx_sys031");
            break;
          }
        case PowerUpDegree.MARVELOUS:
          {
            AudioManager.PlayAudioEvent("sfx_sys032");
            break;
          }
      }
    }

    private IEnumerator ShowDegree()
    {
      var isDone = false;
      var btn = this.CreateSkipButton(() =>
      {
        isDone = true;
      });

      // The degree panel is shown for every result, including failure.
      this.AddSuccessDegree(() =>
      {
        isDone = true;
      });

      while (!isDone)
      {
        yield return null;
      }

      btn.Destroy();

      yield return null;
    }

    private IEnumerator ShowLevelUp()
    {
      var isDone = false;
      var btn = this.CreateSkipButton(() =>
      {
        isDone = true;
      });

      // When the card was already at MaxLevel before the power-up, no level-up panel is shown and
      // the step ends at once.
      if (this.mPowerUpResult.Level.Before >= this.mBeforeCard.MaxLevel)
      {
        isDone = true;
      }
      else
      {
        this.AddLevelUp(() =>
        {
          isDone = true;
        });
      }

      while (!isDone)
      {
        yield return null;
      }

      btn.Destroy();

      yield return null;
    }

    private IEnumerator ShowLevelUpSkill()
    {
      var isDone = false;
      var btn = this.CreateSkipButton(() =>
      {
        isDone = true;
      });

      // Shown only when the primary skill leveled up; isCombo false selects the primary-skill
      // presentation.
      if(this.mPowerUpResult.IsPrimarySkillLevelUp)
      {
        this.AddLevelUpSkill(this.mPowerUpResult.PrimarySkillLevel, false, () =>
        {
          isDone = true;
        });
      }
      else
      {
        isDone = true;
      }

      while (!isDone)
      {
        yield return null;
      }

      btn.Destroy();

      yield return null;
    }

    private IEnumerator ShowLevelUpComboSkill()
    {
      var isDone = false;
      var btn = this.CreateSkipButton(() =>
      {
        isDone = true;
      });

      if (this.mPowerUpResult.IsSecondarySkillLevelUp)
      {
        // Same panel type as the primary skill but with isCombo true. AddLevelUpSkill removes the
        // primary-skill panel first.
        this.AddLevelUpSkill(this.mPowerUpResult.SecondarySkillLevel, true, () =>
        {
          isDone = true;
        });
      }
      else
      {
        isDone = true;
      }

      while (!isDone)
      {
        yield return null;
      }

      btn.Destroy();

      yield return null;
    }

    private IEnumerator ShowLevelUpSkillFailure()
    {
      // The flag starts true unless the result is FAILURE, so non-failure results pass straight
      // through this step.
      var isDone = this.mPowerUpResult.SuccessDegree != PowerUpDegree.FAILURE;
      var btn = this.CreateSkipButton(() =>
      {
        isDone = true;
      });

      if (!isDone)
      {
        this.AddLevelUpSkillFailure(() =>
        {
          isDone = true;
        });
      }

      while (!isDone)
      {
        yield return null;
      }

      btn.Destroy();

      yield return null;
    }

    // == Action

    private void SkipAnimation()
    {
      // Called only as the last step of the sequence, so the player cannot end the whole animation
      // in one tap; each tap ends only the current step.
      this.RemoveAllViews();
      this.mCompleteCallback(this);
    }

    // == SkipButton

    private UIButton CreateSkipButton(Action callback)
    {
      // Binds a tap on the shared skip area to the callback of the step that created this button.
      var b = new UIButton(this.mSkipButtonArea_mc, (UISender) =>
      {
        callback();
      });
      return b;
    }


  }

	// PowerUpAnimationViewMaterial ============================
	public class PowerUpAnimationViewMaterial : AppDisplayObjectContainer
  {
    /// <summary>
    /// Index of this card in the material list. It delays the start of its tween by index * 0.2 s.
    /// </summary>
    private int mIndex;
    private float mAngle;
    private float mRadius;
    private float mCurrentRadius;
    private float mCurrentScale;
    private Vector2 mCenter;
    private float mScale;
    /// <summary>
    /// Held so Destroy can stop the tween.
    /// </summary>
    private Routine mRoutine;

    private GameObject mParticle_go;
    // == LifeCycle

    public PowerUpAnimationViewMaterial(ReversiD.Common.Essentials.ImmutableCardModel card)
    {
      this.Card = card;
      this.alpha = 0f;
      this.AddChildren();
      this.Layout();
    }

    public override void Destroy()
    {
      this.CardThumbnail.Destroy();
      this.mRoutine.Stop();
      UnityEngine.Object.Destroy(this.mParticle_go);
      base.Destroy();
    }

    public void StartAnimation(int index, float startAngle, float radius, Vector2 center, float scale, Action<int> completeCallback)
    {
      this.mIndex = index;
      this.mAngle = startAngle;
      this.mRadius = radius;
      this.mCenter = center;
      this.mScale = scale;
      this.mCurrentRadius = this.mRadius;
      this.mCurrentScale = this.mScale;

      // v goes from 1 to 0 over 1.4 s with easeInQuad after a delay of index * 0.2 s. The angle
      // advances by (1 - v) * 720, which is two full turns, while radius and scale shrink to 0. At
      // v = 0.5 the card is a full turn past its start angle, at half radius and half scale. It
      // fades in over 0.3 s when the tween starts.
      var tween = Routine.Tween(Tween.Create(1, 0, 1.4f, this.mIndex * 0.2f, Easing.easeInQuad).
        OnUpdate((v) =>
        {
          this.mAngle = startAngle + (1 - v) * 360f * 2f;
          this.mCurrentRadius = this.mRadius * v;
          this.mCurrentScale = this.mScale * v;
          this.Update();
        }).
        OnComplete(() =>
        {
          completeCallback(index);
        }).
        OnStart(() =>
        {
          this.FadeIn(this, 0.3f);
        }));

      this.mRoutine = Routine.Serial(tween);

      UnityUtils.StartCoroutine(this.mRoutine);
    }
    public CardThumbnail CardThumbnail { get; private set; }

    public ReversiD.Common.Essentials.ImmutableCardModel Card { get; private set; }

    private void AddChildren()
    {
      // With a null asset, mAsset_mc is used only as a holder for the thumbnail, scaled to
      // MIN_SCALE.
      this.AddAsset(null);
      this.CardThumbnail = CardThumbnail.Create(null, false, false);
      this.CardThumbnail.Update(this.Card, CardSort.LEVEL, 0f);
      // Shifts the thumbnail 90 units up and left of this container's origin, which Update places
      // on the orbit.
      this.CardThumbnail.x = -90f;
      this.CardThumbnail.y = -90f;
      this.CardThumbnail.StatusHidden = true;
      mAsset_mc.addChild(this.CardThumbnail);
      this.Scale(mAsset_mc, LayoutUtils.MIN_SCALE);
    }

    private void Update()
    {
      // Turns degrees into radians and places the card on a circle around mCenter. With startAngle
      // -90, the first frame puts it at (center.x, center.y - radius).
      var radian = this.mAngle / 360 * Mathf.PI * 2;
      this.x = Mathf.Cos(radian) * this.mCurrentRadius + this.mCenter.x;
      this.y = Mathf.Sin(radian) * this.mCurrentRadius + this.mCenter.y;
      this.Scale(this, this.mCurrentScale);
      this.UpdateParticle();
    }

    private void UpdateParticle()
    {
      // Converts the card's stage position to world space through the back 3D camera, so the
      // particle follows it in that layer.
      var pos = CameraHelper.ToWorld(this.x, this.y, CameraHelper.Back3D.GetComponent<Camera>());
      // The particle is created on the first Update, not in the constructor, so it appears only
      // once the tween starts moving the card. If the factory returns null, it is tried again on
      // the next update.
      if(this.mParticle_go == null)
      {
        this.mParticle_go = ParticleFactory.CreatePowerUpMaterialParticle(this.Card.Tribe, pos, CameraHelper.Back3DLayer);
      }
      if(this.mParticle_go != null)
      {
        this.mParticle_go.transform.localPosition = pos;
      }
    }
  }

	// PowerUpAnimationViewMaterials ===================================
	public class PowerUpAnimationViewMaterials : AppDisplayObjectContainer
  {
    private List<PowerUpAnimationViewMaterial> mMaterials;
    // == LifeCycle
    public PowerUpAnimationViewMaterials(List<ReversiD.Common.Essentials.ImmutableCardModel> materials)
    {
      this.AddChildren(materials);
      this.Layout();
    }

    public override void Destroy()
    {
      this.mMaterials.ForEach((mat_mc) =>
      {
        mat_mc.Destroy();
      });
      base.Destroy();
    }

    // == Action

    public void StartAnimation(Action<PowerUpAnimationViewMaterials> startCallback, Action<PowerUpAnimationViewMaterials> completeCallback)
    {
      // Every material gets the same centre, the same radius (half the stage height), scale 2 and
      // start angle -90. They differ only in the delay taken from their index, so they follow one
      // path 0.2 s apart.
      var center = new Vector2(LayoutUtils.STAGE_W * 0.5f, LayoutUtils.STAGE_H * 0.5f);
      var index = 0;
      var radius = center.y * 1f;
      var scale = 2f;
      var startAngle = -90f;
      this.mMaterials.ForEach((mat_mc) =>
      {
        mat_mc.StartAnimation(index++, startAngle, radius, center, scale, (materialIndex) =>
        {
          // All tweens last equally long and their delays grow with the index, so the highest
          // index arrives last and its arrival means all are done. With one material, complete
          // fires before start. With an empty list neither callback fires, and ShowBeforeCard then
          // waits for a tap.
          if (materialIndex == this.mMaterials.Count - 1)
          {
            completeCallback(this);
          }
          if (materialIndex == 0)
          {
            startCallback(this);
          }
        });
      });
    }

    // == AddChildren
    private void AddChildren(List<ReversiD.Common.Essentials.ImmutableCardModel> materials)
    {
      // Assigns mAsset_mc directly instead of calling AddAsset, so each material card is a child
      // of this plain container.
      this.mAsset_mc= new AppDisplayObjectContainer();
      this.addChild(this.mAsset_mc);
      this.mMaterials = new List<PowerUpAnimationViewMaterial>();
      foreach (var m in materials)
      {
        var mat_mc = new PowerUpAnimationViewMaterial(m);
        this.mAsset_mc.addChild(mat_mc);
        this.mMaterials.Add(mat_mc);
      }
    }
  }

	// PowerUpMaterialsStatusView =========================================
	public class PowerUpMaterialsStatusView : AppDisplayObjectContainer
  {
    private UIShiftDownButton mCompleteButton;
    private UIShiftDownButton mClearButton;
    private MovieClip mBoard_mc;
    private PowerUpStatusMaterialCellBody mStatusBody_mc;
    private Action mCompleteCallback;
    private Action mClearCallback;
    private Action mPowerUpCardSelectCallback;

    // == LifeCycle

    public PowerUpMaterialsStatusView(Action completeCallback, Action clearCallback, Action powerUpCardSelectCallback)
    {
      this.mCompleteCallback = completeCallback;
      this.mClearCallback = clearCallback;
      this.mPowerUpCardSelectCallback = powerUpCardSelectCallback;
      // The callbacks are stored before AddChildren, because AddChildren passes
      // mPowerUpCardSelectCallback to the status body and the buttons' lambdas read these fields.
      this.AddChildren();
    }

    public override void Destroy()
    {
      this.mCompleteButton.Destroy();
      this.mClearButton.Destroy();
      this.mPowerUpCardSelectCallback = null;
      this.mStatusBody_mc.Destroy();
      base.Destroy();
    }

    // == Public

    public float ActualHeight
    {
      // Hides the thumbnail while measuring and then shows it again, so the height returned leaves
      // the thumbnail out.
      get
      {
        this.mStatusBody_mc.SetVisibleThumb(false);
        var height = this.height;
        this.mStatusBody_mc.SetVisibleThumb(true);
        return height;
      }
    }

    public void ReloadPowerUpCard()
    {
      this.mStatusBody_mc.ReloadThumb();
    }

    public void Update(ReversiD.Common.Essentials.ImmutableCardModel powerUpTargetCard, long needGold, long obtainEXP, float expProgressAfter, int levelAfter, long nextLevelEXPAfter, double skillLevelUpRate, double comboSkillLevelUpRate, int hpPlus, int atkPlus)
    {
      // The board base frame is set from the target card's tribe before the status values are
      // passed to the body.
      this.SetBase(powerUpTargetCard.Tribe);
      this.mStatusBody_mc.Update(powerUpTargetCard, needGold, obtainEXP, expProgressAfter, levelAfter, nextLevelEXPAfter, skillLevelUpRate, comboSkillLevelUpRate, hpPlus, atkPlus);
      
    }

    // == AddChildren
    
    private void AddChildren()
    {
      var mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpMaterialsViewStatus");
      // Stops every timeline in the clip so the board stays still; SetBase later chooses the base
      // frame.
      mc.stopAll();
      this.AddAsset(mc);

      this.mBoard_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "board_mc");
      this.mStatusBody_mc = new PowerUpStatusMaterialCellBody(this.mBoard_mc, this.mPowerUpCardSelectCallback);
      // Inserted at index 0, so it sits behind the clip's existing children, such as the buttons.
      this.mAsset_mc.addChildAt(this.mStatusBody_mc, 0);

        this.AddCompleteButton();
        this.AddClearButton();
    }

    // == Set

    private void SetBase(ReversiD.Common.Essentials.Tribe tribe)
    {
      var baseMC = AppDisplayObjectContainer.AsMovieClip(this.mBoard_mc, "base");
      // Only GOD, DEMON and DRAGON change the frame. Any other tribe leaves the base showing
      // whatever frame it had before.
      switch (tribe)
      {
        case Tribe.GOD:
          {
            baseMC.gotoAndStop("god");
            break;
          }
        case Tribe.DEMON:
          {
            baseMC.gotoAndStop("evil");
            break;
          }
        case Tribe.DRAGON:
          {
            baseMC.gotoAndStop("dragon");
            break;
          }
      }
    }

    private void AddCompleteButton()
    {
      MovieClip mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "complete_btn");
      // The lambda reads mCompleteCallback when the button is tapped, not when the button is
      // created.
      this.mCompleteButton = new UIShiftDownButton(mc, (UISender) =>
      {
        mCompleteCallback();
      });
    }

    private void AddClearButton()
    {
      MovieClip mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "clear_btn");
      this.mClearButton = new UIShiftDownButton(mc, (UISender) =>
      {
        mClearCallback();
      });
    }

  }

}
