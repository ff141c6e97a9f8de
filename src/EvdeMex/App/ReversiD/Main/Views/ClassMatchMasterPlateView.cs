/*
 * Builds and plays the class-match mastery plate: four category rows (variety, combo, control,
 * beat-down), each with an icon and a number that can count up, plus a full-screen effect for each
 * mastery earned. Build runs from the constructor and leaves the plate hidden at scale 0. Show is
 * the entry point. It fills in the numbers from the DTO's Before values, then chains the pop-in,
 * one count-up and the mastery overlays into a single IEnumerator that the caller must run.
 */
using UnityEngine;
using System.Collections;
using U = UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Main.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// ・ClassMatchMasterPlateView.as
    /// </summary>
    public class ClassMatchMasterPlateView : AppDisplayObjectContainer {

        /// <summary>
        /// Root clip from Build. Icons, number displays and glow halos are all added into it, so
        /// its upward shift of 100 and its hidden state apply to all of them.
        /// </summary>
        protected DisplayObjectContainer _mContainer_mc;
        protected MovieClip _Icon_Variety_mc;
        protected MovieClip _Icon_Combo_mc;
        protected MovieClip _Icon_Control_mc;
        protected MovieClip _Icon_BeatDown_mc;

        protected ClassMatchMasterStatusLabel mVarietyStatus_mc;
        protected ClassMatchMasterStatusLabel mComboStatus_mc;
        protected ClassMatchMasterStatusLabel mControlStatus_mc;
        protected ClassMatchMasterStatusLabel mBeatDownStatus_mc;

        /// <summary>
        /// Row clips found by instance name in the SWF. Only their x and y are read, to place the
        /// icons beside them.
        /// </summary>
        private MovieClip _variety;
        private MovieClip _combo;
        private MovieClip _control;
        private MovieClip _beatdown;
        /// <summary>
        /// Hold the effect of the mastery overlay now playing. The overlays run one after another,
        /// and each destroys or removes its own before the next creates new ones.
        /// </summary>
        private GameObject particle_go;
        private BackgroundView blackBg;
        /// <summary>
        /// Target scale of the opening pop-in tween.
        /// </summary>
        float VIEW_MAX_SCALE=1;

        public ClassMatchMasterPlateView() {
            Build();
        }

        public void Build() {
            // The clip's authored position is moved onto this container and the clip is reset to
            // the origin, so scaling the container pivots at that point and not at the parent's
            // origin.
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR,"classMatchMaster");
			var pos = new U.Vector2(mc.x, mc.y);
            mc.x = 0; mc.y = 0;
            addChild(mc);
            x = pos.x; y = pos.y;
			mc.mouseEnabled = mc.mouseChildrenEnabled = false;

            _mContainer_mc = mc;
            _mContainer_mc.y -= 100;

            _variety = _mContainer_mc.getChildByName<MovieClip>("deckMaster");
            _combo = _mContainer_mc.getChildByName<MovieClip>("combinationMaster");
            _control = _mContainer_mc.getChildByName<MovieClip>("controlMaster");
            _beatdown = _mContainer_mc.getChildByName<MovieClip>("beatDownMaster");

            // Each icon is a separate instance of the same symbol. Frames 1 to 4 pick the artwork
            // for each row, and each icon sits 134 left of and 10 above its row clip.
            _Icon_Variety_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON,"icon_Master");
            _Icon_Variety_mc.gotoAndStop(1);
            _mContainer_mc.addChild(_Icon_Variety_mc);
            _Icon_Variety_mc.x = _variety.x - 134;
            _Icon_Variety_mc.y = _variety.y - 10;

            _Icon_Combo_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON,"icon_Master");
            _Icon_Combo_mc.gotoAndStop(2);
            _mContainer_mc.addChild(_Icon_Combo_mc);
            _Icon_Combo_mc.x = _combo.x - 134;
            _Icon_Combo_mc.y = _combo.y - 10;

            _Icon_Control_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON,"icon_Master");
            _Icon_Control_mc.gotoAndStop(3);
            _mContainer_mc.addChild(_Icon_Control_mc);
            _Icon_Control_mc.x = _control.x - 134;
            _Icon_Control_mc.y = _control.y - 10;

            _Icon_BeatDown_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON,"icon_Master");
            _Icon_BeatDown_mc.gotoAndStop(4);
            _mContainer_mc.addChild(_Icon_BeatDown_mc);
            _Icon_BeatDown_mc.x = _beatdown.x - 134;
            _Icon_BeatDown_mc.y = _beatdown.y - 10;

            // Stays hidden and at scale 0 until Show's tween starts, so a newly constructed view
            // shows nothing.
            _mContainer_mc.visible = false;

            scaleX = scaleY = 0;
        }

        public IEnumerator Show(ClassMatchRegistDTO classup) {
            AddStatuses(classup);
            // The steps run in order: a 0.4s pop-in, then after 0.5s the count-up, then the
            // mastery overlays. UpdateMasterCount and AnimationGetMaster run their bodies here, at
            // the moment Show is called. Any halo or overlay view they create is therefore added
            // at once, kept invisible until its turn.
            return Routine2.Serial(
            Tween.Create(0, VIEW_MAX_SCALE, 0.4f, 0, Easing.easeOutBack)
            .OnStart(()=>{
                _mContainer_mc.visible = true;
            })
            .OnUpdate((v)=>{
                scaleX = scaleY = v;
            })
            .ToRoutine(),

            Routine2.Then(0.5f,
                UpdateMasterCount(classup)
            ),
            AnimationGetMaster(classup));
        }

        /// <summary>
        /// Labels start at the Before values, all at x 267 and 5 below their icon. For example, an
        /// icon at y 40 gets its number at y 45.
        /// </summary>
        public void AddStatuses(ClassMatchRegistDTO classup) {
            //デッキ
            float StatuX = 267; float Y = 5;

            mVarietyStatus_mc = AddStatus(StatuX, _Icon_Variety_mc.y + Y, NumberStyle.SILVER164, classup.Variety_Before);
            mComboStatus_mc = AddStatus(StatuX, _Icon_Combo_mc.y + Y, NumberStyle.GOLD164, classup.Combo_Before);
            mControlStatus_mc = AddStatus(StatuX, _Icon_Control_mc.y + Y, NumberStyle.PURPLE164, classup.Control_Before);
            mBeatDownStatus_mc = AddStatus(StatuX, _Icon_BeatDown_mc.y + Y, NumberStyle.RED164, classup.BeatDown_Before);
        }

        /// <summary>
        /// Only the first row, checked in the order variety, combo, control, beat-down, whose After
        /// exceeds its Before is animated. For example, with combo going from 5 to 6 and control
        /// from 2 to 4, only combo counts up, to 6. With no increase it returns null.
        /// </summary>
        public IEnumerator UpdateMasterCount(ClassMatchRegistDTO classup) {
            if (classup.Variety_After > classup.Variety_Before) {
                return CountUpAnimation(mVarietyStatus_mc, classup.Variety_After, _Icon_Variety_mc);
            }
            if (classup.Combo_After > classup.Combo_Before) {
                return CountUpAnimation(mComboStatus_mc, classup.Combo_After, _Icon_Combo_mc);
            }
            if (classup.Control_After > classup.Control_Before) {
                return CountUpAnimation(mControlStatus_mc, classup.Control_After, _Icon_Control_mc);

            }
            if (classup.BeatDown_After > classup.BeatDown_Before) {
                return CountUpAnimation(mBeatDownStatus_mc, classup.BeatDown_After, _Icon_BeatDown_mc);
            }
            return null;
        }

        /// <summary>
        /// Each true flag adds a 1.5s wait followed by its overlay, always in this order. A false
        /// flag adds an empty routine, so with no masteries nothing plays.
        /// </summary>
        public IEnumerator AnimationGetMaster(ClassMatchRegistDTO classup) {
            return Routine2.Serial(
                classup.MasterVariety ? AnimateMasterStatusAchievedAfterWait("All") : Routine2.Empty(),
                classup.MasterCombo ? AnimateMasterStatusAchievedAfterWait("God") : Routine2.Empty(),
                classup.MasterControl ? AnimateMasterStatusAchievedAfterWait("Demon") : Routine2.Empty(),
                classup.MasterBeatDown ? AnimateMasterStatusAchievedAfterWait("Dragon") : Routine2.Empty()
            );
        }

        IEnumerator AnimateMasterStatusAchievedAfterWait(string mcLabelName) {
            return Routine2.Serial(
                Routine2.Wait(1.5f),
                AnimateMasterStatusAchieved(mcLabelName)
            );
        }

        IEnumerator AnimateMasterStatusAchieved(string mcLabelName) {
            // The overlay goes on the stage of the camera object named "2D Camera Front", apart
            // from this view. The lookup and the addChild happen as soon as the method is called,
            // with the view hidden until its routine runs.
            var cameraComponent = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
            var overlay = cameraComponent.stage;			
            var mc = new MasterStatusAchievedView(mcLabelName);
            mc.visible = false;

            overlay.addChild(mc);

            return Routine2.Serial(
                Routine2.Func(() => {
                    // The dimming background is created only when this step runs. It is offset up
                    // and left by one screen size, passed to Scale with 4, and starts transparent
                    // so the next tween can fade it in.
                    blackBg = new BackgroundView(0.6f, true);
                    blackBg.x = -Screen.width;
                    blackBg.y = -Screen.height;
                    Scale(blackBg,4);
                    blackBg.alpha = 0;
                    addChild(blackBg);

                    mc.visible = true;
                    mc.StartAnimation(() => {

                    });
                }),
                Routine2.Parallel(
                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo)
                            .OnUpdate(x => {
                                blackBg.alpha = x;
                            })
                            .ToRoutine(),
                    Routine2.Then(0.6f,
                        Routine2.Func(() => {
                            particle_go = ParticleFactory.CreateTribeTest(11);
                        })
                    )
                ),
                Routine2.Wait(3),
                Routine2.Func(() => {
                    U.GameObject.Destroy(particle_go);
                }),
                Tween.Create(1, 0, 0.1f, 0, Easing.easeInOutExpo)
                    .OnUpdate(x => {
                        mc.alpha = x;
                    })
                    .OnComplete(() => {
                        removeChild(blackBg);
                        overlay.removeChild(mc);
                    })
                    .ToRoutine()
            );
        }

        /// <summary>
        /// Only the label's number display is put into the container. The label object itself is
        /// returned so its count-up can be driven later.
        /// </summary>
        private ClassMatchMasterStatusLabel AddStatus(float toX, float toY, NumberStyle style, int current) {
            var label = new ClassMatchMasterStatusLabel(style,current,toX, toY);
            _mContainer_mc.addChild(label._numDisplay);
            return label;
        }

        private IEnumerator CountUpAnimation(ClassMatchMasterStatusLabel label, int count, MovieClip icon) {
            // The number count-up, the icon glow and the sound effect all start together.
            return Routine2.Parallel(
                label.CountUpAnimation(count),
                GrowAnimation(icon),
                Routine2.Func(() => {
                    AudioManager.PlayAudioEvent("sfx_sys052");
                })
            );
        }

        private IEnumerator GrowAnimation(MovieClip icon) {
            // Only the "halo" child of a freshly created clip is used. It is moved into the
            // container, drawn with additive blending, and placed at a fixed offset of 64.5, 57.5
            // from the icon's origin.
            var arrowerAnim = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "PromotionalBattle");
            var iconGlow_mc = arrowerAnim.getChildByName<MovieClip>("halo");
            _mContainer_mc.addChild(iconGlow_mc);
            iconGlow_mc.blendMode = BlendMode.ADD;
            iconGlow_mc.x = icon.x + 64.5f;
            iconGlow_mc.y = icon.y + 57.5f;
            iconGlow_mc.alpha = 0;
            // The glow rises to alpha 0.5 and scale 1.5 over 0.15s, then falls back to 0 over
            // 0.3s, for 0.45s in all.
            return Routine2.Serial(
                Routine2.Parallel(
                    Tween.Create(0, 0.5f, 0.15f, 0, Easing.easeInOutQuad)
                        .OnUpdate((v) => {
                            iconGlow_mc.alpha = v;
                        }).ToRoutine(),
                    Tween.Create(0, 1.5f, 0.15f, 0, Easing.easeInOutQuad)
                        .OnUpdate((v) => {
                            iconGlow_mc.scaleX = iconGlow_mc.scaleY = v;
                        }).ToRoutine()
                ),
                Routine2.Parallel(
                    Tween.Create(0.5f, 0, 0.3f, 0, Easing.easeInOutQuad)
                        .OnUpdate((v) => {
                            iconGlow_mc.alpha = v;
                        }).ToRoutine(),
                    Tween.Create(1.5f, 0, 0.3f, 0, Easing.easeInOutQuad)
                        .OnUpdate((v) => {
                            iconGlow_mc.scaleX = iconGlow_mc.scaleY = v;
                        }).ToRoutine()
                )
            );
        }
    }
}
