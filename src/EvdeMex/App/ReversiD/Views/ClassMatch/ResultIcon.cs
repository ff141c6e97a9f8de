/*
 * Creates the per-battle icons in the promotion row. The factory returns a TargetResultIcon for
 * the slot whose result just changed and a plain ResultIcon for the others. Each icon loads its
 * own PromotionalBattleResult clip and shows that clip's icon child. Setting Result picks a frame
 * and adds hidden gray circle and gray mark layers, which ShowResultGrayIcon fades in. The target
 * variant also adds a large, transparent win or lose mark that ShowNewResultIcon fades in and
 * shrinks. Result must be set before either Show method runs, because both animate clips that the
 * setter fetches.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views.ClassMatch {
    using pumpkin.display;

    internal class ResultIconFactory {
        public static IResultIcon Create(bool target) {
            return target ? new TargetResultIcon() : new ResultIcon();
        }
    }

    internal class ResultIcon : DisplayObjectContainer, IResultIcon {
        protected MovieClip _promotionalBattleResult;
        protected MovieClip _iconAsset;
        protected MovieClip _grayIcon;
        protected MovieClip _grayCircle;

        protected PromotionalBattleResult _result;
        
        public ResultIcon() {
            _promotionalBattleResult = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR,
                "PromotionalBattleResult");
            _iconAsset = _promotionalBattleResult.getChildByName<MovieClip>("promotion_result_icon");
            
            addChild(_iconAsset);

            IsTargetIcon = false;
        }
        /// <summary>
        /// The base constructor sets this to false, and the TargetResultIcon constructor then sets
        /// it to true.
        /// </summary>
        public bool IsTargetIcon { get; protected set; }
        public virtual PromotionalBattleResult Result {
            set {
                _result = value;
                // Target icons always stop on frame 1, and other icons use the enum's numeric
                // value as the frame.
                var framePosition = IsTargetIcon ? 1 : (int)value;
                _iconAsset.gotoAndStop(framePosition);
                CreateGrayIcon(_result);
            }
        }

        public IEnumerator ShowResultGrayIcon() {
            return Routine2.Serial(
                //アニメーション
                Tween.Create(0, 1, 1, 0, Easing.easeInOutExpo).OnStart(() => {
                    _grayCircle.visible = true;
                    
                    // _grayIcon stays null when the result is NONE, so only the circle fades in.
                    if (_grayIcon != null) {
                        _grayIcon.visible = true;
                    }
                }).OnUpdate((x) => {
                    _grayCircle.alpha = x;
                    
                    if (_grayIcon != null) {
                        _grayIcon.alpha = x;
                    }
                }).ToRoutine());
        }

        protected void CreateGrayIcon(PromotionalBattleResult result) {
            // Any result other than WIN, including NONE, picks the lose name, but NONE never
            // fetches the gray mark.
            var lineName = _result == PromotionalBattleResult.WIN ? "icon_win_gray" : "icon_lose_gray";
                
            // The gray circle is added for every result and stays hidden at zero alpha until
            // ShowResultGrayIcon runs.
            _grayCircle = _promotionalBattleResult.getChildByName<MovieClip>("gray_circle");
            _grayCircle.visible = false;
            _grayCircle.alpha = 0;
            addChild(_grayCircle);
            if(result != PromotionalBattleResult.NONE) {
                _grayIcon = _promotionalBattleResult.getChildByName<MovieClip>(lineName);
                _grayIcon.visible = false;
                _grayIcon.alpha = 0;
                addChild(_grayIcon);

            }
        }
    }

    internal class TargetResultIcon : ResultIcon {
        public TargetResultIcon() {
            IsTargetIcon = true;
        }

        private MovieClip _targetIcon;
        /// <summary>
        /// The new mark starts at 9x scale and shrinks to 1x.
        /// </summary>
        private readonly float START_SCALE = 9;

        public override PromotionalBattleResult Result {
            set {
                _result = value;
                var framePosition = IsTargetIcon ? 1 : (int)value;
                _iconAsset.gotoAndStop(framePosition);
                
                // Any result other than WIN shows the lose mark.
                var lineName = _result == PromotionalBattleResult.WIN ? "icon_win" : "icon_lose";                
                _targetIcon = _promotionalBattleResult.getChildByName<MovieClip>(lineName);
                
                // Kept invisible at 9x until ShowNewResultIcon brings it in.
                _targetIcon.scaleX = _targetIcon.scaleY = START_SCALE;
                _targetIcon.alpha = 0;
                addChild(_targetIcon);
                
                CreateGrayIcon(_result);
            }
        }
        
        /// <summary>
        /// Fades the mark from 0 to 1 over 0.2 while scaling it from 9 to 1 over 0.4, and
        /// OnComplete snaps both values to their exact end points.
        /// </summary>
        public IEnumerator ShowNewResultIcon() {
            return Routine2.Parallel(
            //演出
                Routine2.Serial(
                    //フェードイン
                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate((x) => {
                        _targetIcon.alpha = x;
                    }).OnComplete(() => {
                        _targetIcon.alpha = 1;
                    }).ToRoutine()
                ), 
                
                Routine2.Serial(
                    //スケール落とし
                    Tween.Create(START_SCALE, 1, 0.4f, 0, Easing.easeInOutExpo).OnUpdate((x) => {
                        _targetIcon.scaleX = _targetIcon.scaleY = x;
                    }).OnComplete(() => { _targetIcon.scaleX = _targetIcon.scaleY = 1;
                    }).ToRoutine()
                )
            );
        }
    }
}
