/*
 * Shows one stamp full screen over a dimmed background, playing its chat animation in a loop with
 * an optional "how to get" text at the bottom. A static Create/Dissmiss pair keeps one instance on
 * the modal layer, and tapping the background closes it. Appear locks MainScene while the
 * battle-chat SWF bundle loads, then unlocks and builds the views. Disappear stops the playback
 * coroutine and returns the text field to TTFCache before the base teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using pumpkin.text;



namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class StampDetailViewController : AppViewController
    {
        #region 変数・定数
        private StampModel mStamp;

        private UIButton mBg_btn;

        // 登録コールバック
        private Action mCloseCallback;

        /// <summary>
        /// Kept so StopChat can stop the same coroutine instance that AddChat started.
        /// </summary>
        private IEnumerator mPlayChatTask;

        private UnityTTFBitmapTextField mHowToGet_txt;

        #endregion


        public StampDetailViewController(DisplayObjectContainer container, StampModel stamp, Action closeCallback) : base(container)
        {
            mStamp = stamp;
            mCloseCallback = closeCallback;
        }// StampDetailViewController //


        #region シングルトン

        /// <summary>
        /// The instance currently on screen; Create and Dissmiss keep at most one alive through
        /// this field.
        /// </summary>
        private static StampDetailViewController mCurrentController;

        #endregion

        /// <summary>
        /// StampDetailViewを生成する
        /// </summary>
        /// <returns>生成したStampDetailViewController情報</returns>
        public static StampDetailViewController Create(StampModel stamp)
        {


            // Any open detail is closed first, so calling Create again replaces it instead of
            // stacking a second one.
            Dissmiss();

            // The close path goes through Dissmiss so the static reference is cleared along with
            // the view.
            mCurrentController = new StampDetailViewController(CameraHelper.ModalLayer, stamp, () =>
            {
                Dissmiss();
            });

            mCurrentController.Appear(true, global::Content.UNKNOWN);


            // このViewControllerののインスタンスを返す
            return mCurrentController;

        }// Create //
        public static void Dissmiss()
        {
            if (mCurrentController != null)
            {
                // The view disappears before it is destroyed, and the field is nulled so a later
                // Dissmiss does nothing.
                mCurrentController.Disappear(true);
                mCurrentController.Destroy();
                mCurrentController = null;
            }
        }// Dissmiss //
        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {

            base.Appear(animated, destinationContent, navigationOptions);


            StartAppearTask();

        }// Appear //
        public override void Disappear(bool animated)
        {
            StopAppearTask();

            RemoveViews();
            // Clearing the callback makes background taps after teardown do nothing, since the
            // button checks it for null.
            mCloseCallback = null;
            base.Disappear(animated);
        }
        private void StartAppearTask()
        {

            // Input stays locked until the final step of the task calls Unlock.
            MainScene.Instance.Lock(true);

            this.RunAppearTask(

                this.LoadSwfBundles(LinkageSWF.BATTLE_CHAT),

                EvdeMex.App.ReversiD.Utils.Routine.Func(() =>
                {

                    MainScene.Instance.Unlock();

                    // Views are built only after the BATTLE_CHAT bundle is loaded, because AddChat
                    // creates its clip from it.
                    AddViews();

                })
            );

        }// StartAppearTask //

        private void AddViews()
        {

            AddBg();

            AddChat();
            AddHowToGet();
        }// AddViews //

        private void RemoveViews()
        {

            RemoveHowToGet();

            StopChat();

            RemoveBg();
        } //RemoveViews //



        private void AddBg()
        {
            BackgroundView bg = new BackgroundView(BackgroundStyle.BLACK, 0.9f, true);
            // Inserted at index 0 so it stays behind the chat clip and the text added later.
            mView_mc.addChildAt(bg, 0);

            // ボタンの設定
            this.mBg_btn = new UIButton(bg, (btn) =>
            {
                if (mCloseCallback != null)
                {
                    mCloseCallback();
                }

            });
            mBg_btn.SeClickEnabled = "sfx_sys004";
            mBg_btn.EnabledFrame = false;
            mBg_btn.PressedColor = Color.white;
        }// AddBg //
        private void RemoveBg()
        {

            if (mBg_btn != null)
            {
                mBg_btn.Destroy();
                mBg_btn = null;
            }

        }// RemoveBg //

        private void AddChat()
        {

            // チャットパーケを追加
            MovieClip chat_mc = (MovieClip)LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT, "chat_player");
            // 入力は受け付けない
            chat_mc.mouseEnabled = false;
            // とりあえずストップ
            chat_mc.stopAll();
            // The outer clip stays stopped; only the child clip for this stamp is animated, by
            // PlayChat.
            mView_mc.addChild(chat_mc);

            // スケーリング
            chat_mc.scaleY = chat_mc.scaleX = LayoutUtils.SCALE_X;

            // ポジショニング
            chat_mc.x = LayoutUtils.STAGE_W * 0.5f;
            chat_mc.y = LayoutUtils.STAGE_H * 0.5f;

            // 指定スタンプ再生
            MovieClip stamp_mc = chat_mc.getChildByName<MovieClip>(mStamp.Id.ToLowerInvariant());

            if (stamp_mc != null)
            {
                // y位置の調整
                stamp_mc.y = 0;

                // 再生処理
                this.mPlayChatTask = PlayChat(stamp_mc);
                UnityUtils.StartCoroutine(this.mPlayChatTask);
            }

        }// AddChat //


        // スタンプを再生する。
        private IEnumerator PlayChat(MovieClip chat_mc)
        {
            // Playback is driven by hand, one frame for each Unity frame, from the yield below.
            chat_mc.gotoAndStop(1);

            while (true)
            {

                // For example, with 30 frames: on frame 30 it jumps to 1, and the next line then
                // moves it to 2.
                if (chat_mc.currentFrame == chat_mc.totalFrames)
                {
                    chat_mc.gotoAndStop(1);
                }

                // The loop never ends by itself; StopChat stops it from RemoveViews.
                chat_mc.gotoAndStop(chat_mc.currentFrame + 1);

                // 次のフレームまで待つ
                yield return null;
            }

        }// PlayChat //

        /// <summary>
        /// Stops the chat.
        /// </summary>
        private void StopChat()
        {

            if (this.mPlayChatTask != null)
            {
                UnityUtils.StopCoroutine(this.mPlayChatTask);
                this.mPlayChatTask = null;
            }

        }// StopChat //



        private void AddHowToGet()
        {

            // With no text, no field is taken from the cache, and RemoveHowToGet skips the null
            // field.
            if (mStamp.HowToGet == null)
            {
                return;
            }

            // フォーマットの設定
            TextFormat fmt = ReversidText.CreateFormat_JP(FMT.RODIN_WHITE_32);
            fmt.align = TextFieldAlign.CENTER;
            fmt.swfTTFLineMultiplier = 1.5f;
            // The field is borrowed from TTFCache under this key and given back in RemoveHowToGet.
            this.mHowToGet_txt = TTFCache.Get(TTFCacheKey.STAMP_HOW_TO_GET, fmt);
            mHowToGet_txt.textFormat = fmt;

            // サイズ
            mHowToGet_txt.width = 1024;
            mHowToGet_txt.height = 200;

            // 追加
            mView_mc.addChild(mHowToGet_txt);
            mHowToGet_txt.scaleY = mHowToGet_txt.scaleX = LayoutUtils.SCALE_X;
            // Aligns the field's bottom edge with the bottom of the stage.
            mHowToGet_txt.y = LayoutUtils.STAGE_H - mHowToGet_txt.height;

            // テキストを設定
            mHowToGet_txt.text = "＜取得方法＞\n" + mStamp.HowToGet;

            // 入力は受け付けない
            mHowToGet_txt.mouseEnabled = false;

        }// AddHowToGet //

        private void RemoveHowToGet()
        {
            if (mHowToGet_txt != null)
            {
                // The field goes back to the cache before it leaves the display list.
                TTFCache.Cache(mHowToGet_txt);
                mView_mc.removeChild(mHowToGet_txt);
                mHowToGet_txt = null;
            }

        }// RemoveHowToGet //

    }
}
