/*
 * Plays named background and overlay effects of a battle stage from one movie clip that holds a
 * child clip for each state. Each subclass's Create sets the static clip source and linkage name
 * before construction, because the base constructor reads them; a constructor called directly uses
 * whichever values were set last. Show picks the child clip by label and Env and applies a colour
 * from the map. It then watches each frame until the clip returns to frame 1, when InitFrame hides
 * it again.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Battles.Views {
    public abstract class BackStageEffect : DisplayObjectContainer {
        /// <summary>
        /// The clip starts hidden and stopped, so nothing plays until Show is called.
        /// </summary>
        internal BackStageEffect() {
            _mc = LinkageSWF.CreateMovieClip(_pathAndSwfName, _linkageName);
            _mc.mouseEnabled = false;
            _mc.visible = false;
            _mc.stopAll();
            addChild(_mc);
        }

        protected MovieClip _mc;
        protected MovieClip TargetEffect { get; set; }

        /// <summary>
        /// Keys are the label followed by the lower-case Env name, built the same way as in Show.
        /// </summary>
        protected readonly Dictionary<string, UnityEngine.Color> effectColorMap = new Dictionary<string, UnityEngine.Color>()
        {
            { "hp25hell",  ColorUtils.HexToColor(0xa72901) },
            { "hp25heaven", ColorUtils.HexToColor(0xa72901) },

            { "hp50hell",  ColorUtils.HexToColor(0xd5797c) },
            { "hp50heaven",  ColorUtils.HexToColor(0xfeae48) },
        };

        protected static string[] _pathAndSwfName;
        protected static string _linkageName;

        /// <summary>
        /// Must be set before Show, which reads its name.
        /// </summary>
        public Env Env { private get; set; }

        /// <summary>
        /// Hides the effect, rewinds and stops the current clip, and drops its ENTER_FRAME
        /// listeners so that listeners never pile up across Show calls. PlayingName becomes empty.
        /// </summary>
        public void InitFrame()
        {
            _mc.visible = false;
            if (TargetEffect != null)
            {
                TargetEffect.gotoAndStop(1);
                TargetEffect.removeAllEventListeners(CEvent.ENTER_FRAME);
            }

            PlayingName = string.Empty;
        }

        public string PlayingName { get; private set; }

        public void Show(string label)
        {
            InitFrame();

            // For label hp50 and env heaven, the colour key is hp50heaven and the first clip tried
            // is state_heaven_hp50.
            var env = this.Env.ToString().ToLowerInvariant();
            var targetColorTag = label + env;
            
            TargetEffect = FindTargetEffect(label, env);
            // An unknown label leaves the effect hidden, with PlayingName empty.
            if (TargetEffect != null)
            {
                PlayingName = label;
                _mc.visible = true;

                var white = TargetEffect.getChildByName<DisplayObject>("white");

                // Clips that have a white child get a ColorSync built from their ctfm_r, ctfm_g
                // and ctfm_b children, which is updated from white on every frame.
                var colorSync = (white != null) ? new ColorSync(
                    TargetEffect.getChildByName<MovieClip>("ctfm_r"),
                    TargetEffect.getChildByName<MovieClip>("ctfm_g"),
                    TargetEffect.getChildByName<MovieClip>("ctfm_b"),
                    white
                    ) : null;

                if (effectColorMap.ContainsKey(targetColorTag))
                {
                    TargetEffect.colorTransform = effectColorMap[targetColorTag];
                }

                TargetEffect.gotoAndPlay("startEffect");
                TargetEffect.addEventListener(CEvent.ENTER_FRAME, ev =>
                {
                    // Reaching frame 1 again means the effect has played through once, so it is
                    // reset and its listener removed.
                    if (TargetEffect.currentFrame == 1)
                    {
                        InitFrame();
                    }
                    else if (colorSync != null)
                    {
                        colorSync.Sync(white);
                    }
                });
            }
        }

        MovieClip FindTargetEffect(string label, string env = null) {
            if (env != null) {
                var name = string.Format("state_{0}_{1}", env, label);
                // Falls back to the clip without env, state_hp50 in the example above, when no
                // env-specific clip exists.
                return _mc.getChildByName<MovieClip>(name) ?? FindTargetEffect(label);
            }
            else {
                var name = string.Format("state_{0}", label);
                return _mc.getChildByName<MovieClip>(name);
            }
        }
    }

    public class PlayerBackgroundEffect : BackStageEffect {
        public PlayerBackgroundEffect() : base(){}
        public static PlayerBackgroundEffect Create() {
            _pathAndSwfName = LinkageSWF.BATTLE_PLAYER_UI;
            _linkageName = "player_bgEffect";
            return new PlayerBackgroundEffect {name = "playerBackgroundEffect"};
        }
    }

    public class EnemyBackgroundEffect : BackStageEffect {
        public EnemyBackgroundEffect() : base() {}
        public static EnemyBackgroundEffect Create() {
            _pathAndSwfName = LinkageSWF.BATTLE_ENEMY_UI;
            _linkageName = "bgEffect";
            return new EnemyBackgroundEffect { name = "enemyOverlayEffect" };
        }
    }

    public class EnemyOverlayEffect : BackStageEffect {
        public EnemyOverlayEffect() : base() {}

        public static EnemyOverlayEffect Create() {
            _pathAndSwfName = LinkageSWF.BATTLE_ENEMY_UI;
            _linkageName = "overlayEffect";
            return new EnemyOverlayEffect { name = "enemyOverlayEffect" };
        }
    }
}
