/*
 * Plays the promotion-match start logo as a stage effect. It fades in a dim background, pops in a
 * logo with a sound, and after a short delay spawns a class-up particle. Hideffect reverses these
 * steps. The constructor leaves everything hidden: the container is invisible and the logo is at
 * scale 0 until the logo tween starts. Hideffect has to run before Dispose, because Dispose clears
 * the fields that the hide tweens and the particle removal use.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;


namespace EvdeMex.App.ReversiD.Views.ClassMatch
{
    public class PromotionalMatchStartLogoEffect : DisplayObjectContainer, StageEffect.IStageEffect
    {
        private BackgroundView _background;
        private MovieClip _logo;
        private GameObject _classUpParticle;

        public PromotionalMatchStartLogoEffect(MovieClip asset)
        {
            // The background is shifted by a full screen size up and to the left, then doubled in
            // scale, so that it extends on both sides of the container's origin. It stays
            // transparent until ShowBackground fades it in.
            _background = new BackgroundView(0.6f, true);
            _background.x = -Screen.width;
            _background.y = -Screen.height;
            _background.alpha = 0;
            _background.scaleX = _background.scaleY = 2;
            addChild(_background);

            // The logo is placed on the stage owned by the front 2D camera's overlay behaviour,
            // and that stage is then nested in this container.
            var cameraObject = GameObject.Find("2D Camera Front");
            var movieClipCamera = cameraObject.GetComponent<MovieClipOverlayCameraBehaviour>();
            Stage stage = movieClipCamera.stage;

            _logo = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "PromotionalStartLogo");
            _logo.scaleY = _logo.scaleX = 0;
            stage.addChild(_logo);

            addChild(stage);

            _logo.y = -200;


            this.visible = false;
        }

        /// <summary>
        /// All four parts start together. The background fades over 0.2 seconds and the logo grows
        /// over 0.4 seconds. The particle is created after a 0.2-second delay, so the logo is
        /// partway in when it appears.
        /// </summary>
        public IEnumerator StartEffect()
        {
            return Routine2.Parallel(
                Routine2.Func(() => {
                    AudioManager.PlayAudioEvent("sfx_sys054_s");
                }),
                ShowBackground(),
                ShowStartPromotionalMatchLogo(),
                Routine2.Then(0.2f,
                    Routine2.Func(() => { ShowClassUpParticle(); })
                )
            );
        }

        /// <summary>
        /// Both tweens run from fully shown to 0. The particle GameObject created by StartEffect is
        /// destroyed alongside them.
        /// </summary>
        public IEnumerator Hideffect()
        {
            return Routine2.Parallel(
                HideStartPromotionalMatchLogo(),
                HideBackground(),
                Routine2.Func(() => { RemoveClassUpParticle(); })
            );
        }

        public void Dispose()
        {
            removeAllChildren();
            _logo = null;
            _classUpParticle = null;
            _background = null;
        }

        private void ShowClassUpParticle()
        {
            _classUpParticle = ParticleFactory.CreateClassUp(11);
        }

        private void RemoveClassUpParticle()
        {
            Object.Destroy(_classUpParticle);
        }

        /// <summary>
        /// OnStart resets the alpha to 0 and shows the background, so the fade starts from
        /// transparent even if the background was left visible earlier.
        /// </summary>
        private IEnumerator ShowBackground()
        {
            return Routine2.Serial(
            Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo)
                .OnStart(() => { _background.alpha = 0; _background.visible = true; })
                .OnUpdate(x => { _background.alpha = x; })
                .ToRoutine()
            );
        }

        private IEnumerator HideBackground()
        {
            return Routine2.Serial(
                Tween.Create(1, 0, 0.2f, 0, Easing.easeInOutExpo)
                    .OnUpdate(x => { _background.alpha = x; })
                    .ToRoutine()
            );
        }


        /// <summary>
        /// Alpha and scale share one tweened value. For example, at 0.5 the logo is half size and
        /// half opaque. Making the container visible happens here, at tween start.
        /// </summary>
        private IEnumerator ShowStartPromotionalMatchLogo()
        {
            return Routine2.Serial(
                Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
                    .OnStart(() => { _logo.alpha = _logo.scaleY = _logo.scaleX = 0; this.visible = true; })
                    .OnUpdate(x => { _logo.alpha = _logo.scaleX = _logo.scaleY = x; })
                    .ToRoutine()
            );
        }
        
        private IEnumerator HideStartPromotionalMatchLogo()
        {
            return Routine2.Parallel(
                Tween.Create(1, 0, 0.4f, 0, Easing.easeInOutExpo)
                    .OnUpdate(x => { _logo.alpha = _logo.scaleX = _logo.scaleY = x; })
                    .ToRoutine()
            );
        }
    }
}
