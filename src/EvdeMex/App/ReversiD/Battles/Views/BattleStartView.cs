/*
 * Builds the battle start screen, centred on the screen and placed on the overlay camera's STAGE
 * layer: area and stage titles, symbol frames, a navigation bar and a tribe-dependent background.
 * The environment used for colour and frames is worked out first: an event forces EVENT, and
 * otherwise a dragon area boss forces TITAN. Create stores the single hidden Instance. Show then
 * sets up the loading bar, loads the tips and fades in, all in parallel, and Hide fades out and
 * then runs Destroy, which frees the child views, unloads two SWFs and clears Instance.
 * ShowFirstTimeBonus reveals the "excellent" clip, which starts hidden.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System.Collections;
using System.Text.RegularExpressions;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class BattleStartView : DisplayObjectContainer
	{
        /// <summary>
        /// Filled in later by the callback in SetupTips; Destroy only destroys it if the callback
        /// has already run.
        /// </summary>
        IDestroyable Tips;
        public IProgressView Loading { get; private set; }
        DisplayObjectContainer nav;
        readonly MovieClip Asset;
        public BattleStartView(MovieClip asset, Env env, int areaID, Tribe areaBossTribe, int stageID, string areaName, string stageName, bool isEvent, bool isBonusArea)
        {

            this.Asset = asset;
            env = isEvent ? Env.EVENT : env;
            if (isEvent)
            {
                // The pattern is greedy, so it matches from the first '[' to the last ']'. For
                // example, stage "Foo[Bar]" with area "A" becomes stage "Foo" and area "A  [Bar]",
                // since a Match converts to its matched text.
                Regex r = new Regex(@"\[.*\]");
                Match m = r.Match(stageName);
                if (m.Success)
                {
                    stageName = r.Replace(stageName, string.Empty);
                    areaName += "  " + m;
                }
            }
            else if (areaBossTribe == Tribe.DRAGON)
            {
                // Reached only for non-event stages, because the event branch above already fixed
                // env.
                env = Env.TITAN;
            }
			

            addChild(asset);
            // The colour comes from env after the event and dragon overrides, so all three text
            // fields and both symbol frames follow the same environment.
            ReversidColor color = GetColor(env);
            SetAsset(asset, "symbol", env);
            SetAsset(asset, "excellent", env);
            UnityTTFBitmapTextField text1 = ReversidText.CreateTF(FontFace.MODEMIN, 36, color, TextFieldAlign.CENTER, 1.2f, 2);
            text1.width = 800;
            text1.height = 60;
            // The texts are centred on the view's origin, which Create places at the centre of the
            // screen.
            text1.x = -text1.width / 2;
            text1.y = -317;
            text1.text = areaName;
            addChild(text1);

            UnityTTFBitmapTextField text2 = ReversidText.CreateTF(FontFace.MODEMIN, 78, color, TextFieldAlign.CENTER, 1.2f, 2);
            text2.width = 1092;
            text2.height = 100;
            text2.x = -text2.width / 2;
            text2.y = -255;

            text2.text = stageName;
            addChild(text2);

            UnityTTFBitmapTextField text3 = ReversidText.CreateTF(FontFace.MARVERICK, 30, color, TextFieldAlign.CENTER, 1.2f, 2);
            // text3 copies text2's width and x, so the stage-number line shares the stage title's
            // horizontal span.
            text3.width = text2.width;
            text3.height = 400;
            text3.x = -text2.width / 2;
            text3.y = -117;

            text3.text = isEvent ? "EVENT STAGE" : string.Format("AREA{0}  STAGE{1}", areaID, stageID);
            addChild(text3);

            MovieClip excellent = asset.getChildByName<MovieClip>("excellent");
            // The bonus clip and the whole view stay hidden until ShowFirstTimeBonus and Show's
            // fade-in make them visible.
            excellent.visible = false;
            visible = false;

            SetupNavigationbar(isEvent);
            // The background is added last but at index 0, so it draws behind the asset, the texts
            // and the navigation bar.
            SetUpBg(areaBossTribe, isEvent, isBonusArea);
			
        }
        public static BattleStartView Instance { get; private set; }

        public static void Create(Env env, int areaID, Tribe areaBossTribe, int stageID, string areaName, string stageName, bool isEvent, bool isBonusArea)
        {
            Instance = new BattleStartView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_START, "battleStart"), env, areaID, areaBossTribe, stageID, areaName, stageName, isEvent, isBonusArea);
            // The screen size is halved with integer division before the cast, so odd sizes round
            // down.
            Instance.x = (float)(Screen.width / 2);
            Instance.y = (float)(Screen.height / 2);
            Overlay2DCamera.AddToDisplayList(Instance, true, Layer.STAGE);
        }

        public void ShowFirstTimeBonus()
        {
            MovieClip excellent = Asset.getChildByName<MovieClip>("excellent");
            excellent.visible = true;
        }

        private void Destroy()
        {
            // Destroy runs as Hide's completion callback. After it, Instance is null, so another
            // start screen needs a fresh Create.
            if (nav != null) MainBattleBridge.DestroyAppDisplayObjectContainer(nav);
            if (Tips != null) Tips.Destroy();
            if (Loading != null) Loading.Destroy();
            UniSWFUtils.RemoveFromDisplayList(this);
            LinkageSWF.UnloadSwf(LinkageSWF.BATTLE_START, false);
            LinkageSWF.UnloadSwf(LinkageSWF.COMMON_ICON, false);
            Instance = null;
        }
        void SetUpBg(Tribe areaBossTribe, bool isEvent, bool isBonusArea)
        {
            BackgroundStyle effect = BackgroundStyle.EVENT;
            if (!isEvent && !isBonusArea)
            {
                switch (areaBossTribe)
                {
                    case Tribe.DEMON:
                        effect = BackgroundStyle.DEMON;
                        break;
                    case Tribe.DRAGON:
                        effect = BackgroundStyle.DRAGON;
                        break;
                    case Tribe.GOD:
                        effect = BackgroundStyle.GOD;
                        break;
                }
            }

            BackgroundView bg = new BackgroundView(effect, 1.0f, true);
            // Dividing by fluidScale cancels out the fluid scaling. The background is then centred
            // on the origin using its width and height, scaled the same way.
            float scale = 1 / UniSWFUtils.fluidScale;
            bg.scaleX = bg.scaleY = scale;
            bg.x = -scale * bg.width / 2;
            bg.y = -scale * bg.height / 2;

            addChildAt(bg, 0);
        }

        private void SetupNavigationbar(bool isEvent)
        {
            nav = MainBattleBridge.CreateQuestNavigationBar ("對戰準備", isEvent);
            float scale = 1 / UniSWFUtils.fluidScale;
            nav.scaleX = nav.scaleY = scale;
            // At this point the last child is text3, so the bar goes just beneath it; SetUpBg
            // later puts the background under everything.
            addChildAt(nav, numChildren - 1);
            nav.x = nav.width / 2 * -1;
            // Moves the bar up from the centre by half the screen height, divided by fluidScale.
            nav.y = Screen.height * 0.5f * -scale;
        }

        private void SetupLoading()
        {
            Loading = MainBattleBridge.CreateLoadingBar(null);

            addChild(Loading as DisplayObject);
            DisplayObject child = Loading as DisplayObject;
            // Layout and the progress reset happen only when the loading bar is also a
            // DisplayObject.
            if (child == null) return;
            LayoutChild(child, 0, 70);
            Loading.Progress = 0;
        }

        void LayoutChild(DisplayObject child, float globalX, float offsetY)
        {
            if (child == null) return;
            child.scaleX = child.scaleY = 1 / UniSWFUtils.fluidScale;
            // The point is measured in global screen units and then turned into this view's local
            // space. For example, height 1000, offsetY 70 and fluidScale 2 give a global y of 1000
            // - 140 = 860.
            Vector2 point = new Vector2(globalX, Screen.height - (offsetY * UniSWFUtils.fluidScale));
            point = globalToLocal(point);
            child.x = point.x;
            child.y = point.y;
        }

        IEnumerator SetupTips()
        {
            return MainBattleBridge.CreateTipsView(this, (IDestroyable tips) =>
            {
                Tips = tips;
                DisplayObject child = tips as DisplayObject;
                // Centres the tips horizontally in global coordinates, using the tips' width, with
                // a vertical offset of 500 passed to LayoutChild.
                LayoutChild(child, (Screen.width - child.width) / 2, 500);
            });
        }

        public IEnumerator Show()
        {
            // All three routines run together. The view stays invisible until the tween starts,
            // sets alpha to 0 and plays the sound, and then alpha follows the 0-to-1 value over
            // 0.8 seconds.
            return Routine.Parallel(
                Routine.Func(SetupLoading),
                SetupTips(),
                Routine.Tween(Tween.Create(0, 1, 0.8f, 0, Easing.easeInOutExpo).OnStart(() =>
                {
                    base.visible = true;
                    alpha = 0;

                    AudioManager.PlayAudioEvent("sfx_me001");
                }).OnUpdate((v) =>
                {
                    alpha = v;
                })));
        }

        public IEnumerator Hide()
        {
            // Fades alpha from 1 to 0 over 0.8 seconds and destroys the view only once the tween
            // completes.
            return Routine.Tween(Tween.Create(1, 0, 0.8f, 0, Easing.easeInOutExpo).OnUpdate((v) =>
            {
                alpha = v;
            }).OnComplete(Destroy));
        }

        private MovieClip SetAsset(MovieClip asset, string mcName, Env env)
        {
            MovieClip symbol = asset.getChildByName<MovieClip>(mcName);
            // The frame label is the env name in lower case, so each Env value needs a matching
            // label in the clip.
            symbol.gotoAndStop(env.ToString().ToLowerInvariant());
            return symbol;
        }

        private ReversidColor GetColor(Env env)
        {
            switch (env)
            {
                case Env.HEAVEN:
                    return ReversidColor.HEAVEN_WHITE;
                case Env.HELL:
                    // HELL and any Env not listed here both use PURE_WHITE.
                    return ReversidColor.PURE_WHITE;
                case Env.TITAN:
                    return ReversidColor.TITAN_WHITE;
                case Env.EVENT:
                    return ReversidColor.EVENT_WHITE;
                default:
                    return ReversidColor.PURE_WHITE;
            }
        }
    }
}
