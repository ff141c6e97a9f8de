/*
 * Drives the full-screen TouchScript layer that catches a tap anywhere to close the chat pallet or
 * character detail. It registers with TouchEventMediator and reacts to broadcast messages by
 * enabling the layer together with the event a tap should send, or by disabling it. A tap on the
 * enabled layer goes back through the mediator as a TouchScriptMessage, reaches every colleague
 * including this one, and the matching case here disables the layer again.
 */
using System;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.events;
using TouchScript.Layers;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Event
{
    public class FullScreenEvent : IColleague
    {
        /// <summary>
        /// タップ後ののイベント
        /// </summary>
        private BattleUIEvent _touchEvent;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FullScreenEvent()
        {
            // メディエイターに登録
            TouchEventMediator.Instance.AddColleague(this);

            // リスナー登録
            BattleMain.FullscreenLayer.TouchBegan += TouchBeganListener;

            // The layer starts disabled with no pending event, so taps are ignored until a message
            // arms it.
            SetEvent(false);
        }

        /// <summary>
        /// メッセージを送信する
        /// </summary>
        /// <param name="message"></param>
        public void SendMessage(ITouchMessage message)
        {
            // Mediator 経由でメッセージを通知
            TouchEventMediator.Instance.Listen(message);
        }

        /// <summary>
        /// メッセージを受信する
        /// </summary>
        /// <param name="message"></param>
        public void Receive(ITouchMessage message)
        {
            switch (message.TouchEvent)
            {
                case BattleUIEvent.OpeningChatPallet:
                    break;

                case BattleUIEvent.FinishOpeningChatPallet:
                    // Armed with ClosingChatPallet: the next full-screen tap sends that event, and
                    // the ClosingChatPallet case then disables the layer.
                    SetEvent(true, BattleUIEvent.ClosingChatPallet);
                    break;

                case BattleUIEvent.TapChatPallet:
                    SetEvent(true, BattleUIEvent.ClosingChatPallet);
                    break;

                case BattleUIEvent.ClosingChatPallet:
                case BattleUIEvent.FinishClosingChatPallet:
                    SetEvent(false);
                    break;

                case BattleUIEvent.TapChatIcon:
                    SetEvent(false);
                    break;

                case BattleUIEvent.OpenCharaDetail:
                    // The layer is armed only while the UniSWF stage has a MOUSE_DOWN listener;
                    // otherwise it keeps its current state.
                    if (UniSWFUtils.StageRef.hasEventListener(MouseEvent.MOUSE_DOWN))
                    {
                        SetEvent(true, BattleUIEvent.CloseCharaDetail);
                    }

                    break;

                case BattleUIEvent.CloseCharaDetail:
                    SetEvent(false);
                    break;

                case BattleUIEvent.TapMenuButton:
                    break;

                case BattleUIEvent.CloseMenuPallet:
                    SetEvent(false);
                    break;

                case BattleUIEvent.TapPiece:
                    break;

                case BattleUIEvent.SwipePiece:
                    break;

                case BattleUIEvent.Disabled:
                    SetEvent(false);
                    break;

                case BattleUIEvent.Destroy:
                    // Reached when TouchEventMediator.Destroy broadcasts Destroy; the removal
                    // inside runs during the mediator's backward loop, which keeps its indices
                    // valid.
                    DestroyColleague();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// このコライグを破棄する
        /// </summary>
        public void DestroyColleague()
        {
            // メディエイターから削除
            TouchEventMediator.Instance.RemoveColleague(this);

            // リスナー解除
            BattleMain.FullscreenLayer.TouchBegan -= TouchBeganListener;

            // メソッドを無効化
            SetEvent(false);
        }

        /// <summary>
        /// 通知を受診する
        /// </summary>
        public bool Receivable => true;


        /// <summary>
        /// フルスクリーンのToouchLayerでメソッドを受け取れるようにする
        /// 再有効化の場合、touchEvent は指定しない
        /// </summary>
        /// <param name="value"></param>
        private void SetEvent(bool value, BattleUIEvent touchEvent = BattleUIEvent.Undefined)
        {
            if (BattleMain.FullscreenLayer != null)
            {
                BattleMain.FullscreenLayer.enabled = value;
            }

            // Passing only false resets the pending event to Undefined, so a disabled layer never
            // carries a stale event.
            _touchEvent = touchEvent;
        }

        /// <summary>
        /// タップされた瞬間処理
        /// </summary>
        private void TouchBeganListener(object sender = null, EventArgs e = null)
        {
            if (_touchEvent != BattleUIEvent.Undefined)
            {
                SendMessage(new TouchScriptMessage(_touchEvent, this, sender, e));
            }
            else
            {
                // A tap with no pending event just disables the layer instead of sending anything.
                SetEvent(false);
            }
        }
    }
}
