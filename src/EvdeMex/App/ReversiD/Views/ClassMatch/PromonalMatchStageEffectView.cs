/*
 * Lays out and animates the promotion-match block: a condition label showing total battles and
 * required wins, a row of result icons with one per battle, clear and fail labels, an aura, and a
 * fail particle. The constructor pulls named children out of the asset, hides the clear label,
 * fail label and halo, and moves the asset into the parent clip. Build fills in the numbers and
 * icons and creates the aura, and AddChildrenResultIconList puts the icons into the parent. The
 * Show* methods return composed Routine2 trees of tweens that do nothing until iterated. The aura
 * must exist before ShowPromotionMatchClear is called, while the target icon is resolved only when
 * its routine runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views.ClassMatch {
    using pumpkin.display;

    public class PromonalMatchStageEffectView : DisplayObjectContainer {
        public PromonalMatchStageEffectView(MovieClip parent, MovieClip asset) {
            _parent = parent;
            _asset = asset;
            
            _promotionConditionLabelAsset = _asset.getChildByName<MovieClip>("promotion_condition_label");
            _promotionClearLabelAsset = _asset.getChildByName<MovieClip>("promotional_clear_label");
            _promotionFailLabelAsset = _asset.getChildByName<MovieClip>("promotion_fail_label");
            
            // Stores a start point 20 units above the label's placed y (smaller y), so
            // ShowFailLabel's 0 to 20 tween slides the label down to where the asset placed it.
            _promotionFailLabelDefaultY = _promotionFailLabelAsset.y - FAIL_LABEL_MOVE_DISTANCE;

            _promotionClearLabelAsset.visible = false;
            _promotionFailLabelAsset.visible = false;
            
            var halo = _asset.getChildByName<MovieClip>("halo");
            halo.visible = false;
            
            ResultIconList = new List<IResultIcon>();
            
            //挿入すると初期値がずれるので、preloadで配置したx,yを退避
            var basePosition = new Vector2(asset.x, asset.y);
            
            //initialize
            _asset.x = 0;
            // The asset is reset to (0, -200) inside the parent, and its preloaded position moves
            // onto this container instead.
            _asset.y = ASSET_BASE_POSITION_Y;

            _parent.addChild(_asset);

            x = basePosition.x;
            y = basePosition.y;

            _asset.mouseEnabled = _asset.mouseChildrenEnabled = false;
        }
        
        public void Build(PromotionalBattleDTO dto) {
            // The steps run in order; an exception in any of them skips the remaining steps and is
            // not passed on to the caller.
            try {
                CreateConditionLabel(dto.BattleTotalCount, dto.NeedWinCount);
                CreateResultIcon(dto);
                CreteGlow();
            } catch (System.Exception) {
            }
        }

        private static readonly float ASSET_BASE_POSITION_Y = -200f;       
        private static readonly float RESULT_ICON_WIDTH = 190f;
        private static readonly float RESULT_ICON_Y = 250f;
        private static readonly float RESULT_ICON_MARGIN = 24f;
        private static readonly float FAIL_LABEL_MOVE_DISTANCE = 20f;
        
        /**ステージ演出開始*/
        public IEnumerator ShowStageEffect() {
            // A series still in progress only shows the newly decided icon, with no labels, aura
            // or particle.
            return Routine2.Serial(
                ShowTargetIcon()
            );
        }

        /**昇格試合クリア演出*/
        public IEnumerator ShowPromotionMatchClear() {
            // The condition label fades out over 0.4 while the target icon starts 0.3 later; once
            // both finish, the aura and the clear label run together.
            return Routine2.Serial(
                Routine2.Parallel(
                    HideConditionalLabel(),
                    Routine2.Then(0.3f,
                        ShowTargetIcon()
                    )
                ), 
                Routine2.Parallel(
                    ShowAura(),
                    ShowClearLabel()
                )
            );
        }
        /**昇格試合失敗演出*/
        public IEnumerator ShowPromotionMatchFail() {
            // Everything hangs off one parallel block: the target icon starts at 0.3, the fail
            // label at 0.2, the gray icons at 0.7 (0.2 + 0.5) and the particle at 1.0 (0.2 + 0.8).
            return Routine2.Serial(
                Routine2.Parallel(
                    HideConditionalLabel(),
                    Routine2.Then(0.3f,
                        ShowTargetIcon()
                    ), 
                    Routine2.Then(0.2f,
                        Routine2.Parallel(
                            ShowFailLabel(),
                            Routine2.Then(0.5f,
                                ShowGrayIcon()
                            ),//gray circle
                            Routine2.Then(0.8f,
                                ShowFailParticle()
                            )//lose particle
                        )
                    ) 
                )
            );
        }

        /**後始末*/
        public void Dispose() {
            removeAllChildren();
            
            _asset = null;
            _promotionConditionLabelAsset = null;
            _promotionClearLabelAsset = null;
            _promotionFailLabelAsset = null;
            
            // The aura can be null here if Build stopped before reaching CreteGlow.
            if (_aura != null) {
                _aura.Dispose();
                _aura = null;
            }

            ResultIconList = null;
            _parent = null;
        }

        //数字生成
        private BitmapFontDisplay CreateNumber (int number) {
            BitmapFontDisplay numberDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS,
                NumberStyle.CLASS_GOLD164, Align.CENTER);
            // Gold bitmap digits at size 90, centred on the label's x.
            numberDisp.Size = 90;
            numberDisp.String = number.ToString();

            return numberDisp;
        }
        
        //昇格条件ラベル作成
        private void CreateConditionLabel (int battlecount, int needcount) {
            var battlecountLabel = CreateNumber(battlecount);
            var needcountLabel = CreateNumber(needcount);
            
            _promotionConditionLabelAsset.addChild(battlecountLabel);
            _promotionConditionLabelAsset.addChild(needcountLabel);

            // The battle count is placed by its own width, so a 60-wide number sits at x = -40;
            // the need count has a fixed x of 138.
            battlecountLabel.x = -battlecountLabel.width + 20;
            battlecountLabel.y = -18;
            
            needcountLabel.x = 138;
            needcountLabel.y = -18;
        }
        
        private void CreateResultIcon(PromotionalBattleDTO dto) { 
            // For 3 icons: keepPosX = 3*190 + 3*23 = 639, the first x = -(639-190)/2 = -224.5, and
            // each later icon steps 214, giving -224.5, -10.5 and 203.5. An empty list adds no
            // icons.
            float keepPosX = dto.ProgressList.Count * RESULT_ICON_WIDTH + dto.ProgressList.Count * (RESULT_ICON_MARGIN - 1);
            float iconPosX = (keepPosX - RESULT_ICON_WIDTH) / 2 * -1;
            
            var iconProps = dto.ProgressList.Select((v, i) => new {v = v, i = i});
            
            foreach (var current in iconProps) {
                    var icon = ResultIconFactory.Create(current.v.Target);
                    // The icon type comes from the slot's Target flag, and the after-match result
                    // sets its frame and gray layers.
                    icon.Result = current.v.ResultAfter;
                    ((DisplayObject)icon).x = iconPosX;
                    ((DisplayObject)icon).y = RESULT_ICON_Y;

                    //Add list
                    ResultIconList.Add(icon);
                    //位置をずらす
                    iconPosX += RESULT_ICON_WIDTH + RESULT_ICON_MARGIN;
            }
        }

        //レイアウトの調整上、後で中背景部品を入れたい
        public void AddChildrenResultIconList()
        {
            // Non-target icons are inserted at index 0 of the parent, behind the asset, and the
            // target icon is appended on top. The cast holds because the factory builds a
            // TargetResultIcon whenever IsTargetIcon is true.
            ResultIconList.FindAll(x => (x.IsTargetIcon == false))
                .ForEach(x => _parent.addChildAt((DisplayObject)x, 0));
            _targetIcon = (TargetResultIcon)ResultIconList.FirstOrDefault(x => x.IsTargetIcon); 
            _parent.addChild(_targetIcon);
        }
        
        private void CreteGlow() {
            // Created during Build; ShowAura reads this field as soon as it is called.
            _aura = new Aura(_asset);
        }

        //オーラAnimasionを実行
        private IEnumerator ShowAura() {
            return _aura.Show();
        }
        
        //プロモーション成功
        private IEnumerator ShowClearLabel()
        {
            // The clear label becomes visible as the scale tween starts, then shrinks from 5x to
            // 1x over 0.3 while fading in over 0.2.
            return Routine2.Parallel(
                //アニメーション
                Routine2.Serial(
                    Tween.Create(5, 1, 0.3f, 0, Easing.easeInOutExpo).OnStart(() => {
                        _promotionClearLabelAsset.visible = true;
                    }).OnUpdate((x) => {
                        _promotionClearLabelAsset.scaleX = _promotionClearLabelAsset.scaleY = x;
                    }).ToRoutine()
                ),
                //フェードイン
                Routine2.Serial(
                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate((x) => {
                        _promotionClearLabelAsset.alpha = x;
                    }).ToRoutine()
                )
            );
        }

        //プロモーション失敗
        private IEnumerator ShowFailLabel() {
            // The fail label slides 20 units over 1 second and fades in over 1.5.
            return Routine2.Parallel(
                //アニメーション
                Routine2.Serial(
                    Tween.Create(0, FAIL_LABEL_MOVE_DISTANCE, 1, 0, Easing.linear).OnStart(() => {
                        _promotionFailLabelAsset.visible = true;
                    }).OnUpdate((x) => {
                        _promotionFailLabelAsset.y = _promotionFailLabelAsset.y = _promotionFailLabelDefaultY + x;
                    }).ToRoutine()
                ),
                //フェードイン
                Routine2.Serial(
                    Tween.Create(0, 1, 1.5f, 0, Easing.easeInOutExpo).OnUpdate((x) => {
                        _promotionFailLabelAsset.alpha = x;
                    }).ToRoutine()
                )
            );
        }

        //LosePatricle演出
        private IEnumerator ShowFailParticle() {
            return Routine2.Func(() => {
                var instance = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.promotion_lose);
                // Screen-centre pixels (integer halves) plus the fail label's y are turned into a
                // world position through the overlay particle camera.
                var worldPos = UnityUtils.ScreenToWorld(new Vector2(Screen.width / 2, (Screen.height / 2)+_promotionFailLabelAsset.y), OverlayParticlesCamera.OVLParticleCam);
                instance.transform.position = worldPos;
            });
        }
        
        //現在のランク勝敗アイコン出す
        private IEnumerator ShowTargetIcon() {
            // Lazy defers reading _targetIcon until the routine runs, so a null icon simply yields
            // an empty routine.
            return Routine2.Lazy(() => {
                return _targetIcon != null ? Routine2.Serial(_targetIcon.ShowNewResultIcon()
                        , Routine2.Func(ChangeTargetIconIndex))
                    : Routine2.Empty();
            });
        }

        private void ChangeTargetIconIndex() {
            // After the drop-in animation, the target icon moves from the top to the bottom of the
            // parent's display list.
            _parent.removeChild(_targetIcon);
            _parent.addChildAt(_targetIcon, 0);
        }
        
        private IEnumerator ShowGrayIcon() {
            // Every icon is cast to ResultIcon, which TargetResultIcon extends, and all gray
            // layers fade in at once.
            return Routine2.Parallel(ResultIconList.Select(x => ((ResultIcon)x).ShowResultGrayIcon()).ToArray());
        }
        
        //条件表示フェードアウト
        private IEnumerator HideConditionalLabel()
        {
            // Fades the condition label from full to zero alpha over 0.4.
            return Routine2.Serial(
                Tween.Create(1, 0, 0.4f, 0, Easing.easeInOutExpo).OnUpdate((x) => {
                    _promotionConditionLabelAsset.alpha = x;
                }).ToRoutine()
            );
        }

        private MovieClip _parent;
        private MovieClip _asset;
        private MovieClip _promotionConditionLabelAsset;
        private MovieClip _promotionClearLabelAsset;
        private MovieClip _promotionFailLabelAsset;
        private float _promotionFailLabelDefaultY;
        private Aura _aura;
        /// <summary>
        /// Set only in AddChildrenResultIconList; null if no slot changed.
        /// </summary>
        private TargetResultIcon _targetIcon;
        private List<IResultIcon> ResultIconList;
    }
}
