/*
 * Runs a two-step confirmation when an interrupted battle can be resumed. The first dialog asks
 * whether to resume; choosing no opens a second dialog asking whether to discard, and cancelling
 * that returns to the first. CreateDialog must be called first: it stores the resume and discard
 * callbacks and hooks the Android back key. The back key switches between the two dialogs once the
 * active alert has gone. Release records the decision and unhooks the key before either callback
 * runs, so later presses or reopen requests do nothing.
 */
using System;
using System.Collections;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Bridge;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    public static class ConfirmRecoveryBattle
    {
        /// <summary>
        /// False selects the resume dialog and true selects the discard dialog. Both the dialog
        /// buttons and the back key flip it.
        /// </summary>
        static bool _reconfirm = false;
        /// <summary>
        /// Set by Release and never cleared in this class. After one decision, OpenConfirmDialog
        /// and back key presses do nothing.
        /// </summary>
        static bool _determined = false;
        /// <summary>
        /// True while WatchAlertStatus waits for the current alert to go away, so back presses in
        /// that window are ignored.
        /// </summary>
        static bool _isClosing = false;
        static Action _recovery = null;
        static Action _cancel = null;

        /// <summary>
        /// 確認ダイアログを生成
        /// </summary>
        /// <param name="recovery">復帰できるときのコールバック</param>
        /// <param name="cancel">放棄したときのコールバック</param>
        public static void CreateDialog(Action recovery, Action cancel)
        {
            // Each call replaces the callbacks stored by the previous call.
            _recovery  = recovery;
            _cancel = cancel;

            // Android版BackHardKeyのイベント登録
            EnabledBackHardKey(true);

            // ダイアログを開く
            OpenConfirmDialog();
        }

        /// <summary>
        /// 確認ダイアログ作成
        /// </summary>
        public static void OpenConfirmDialog()
        {
            //バトルを破棄したあとは何も行わない
            if (_determined) return;

            //初回は「バトル再開ダイアログ」が表示される
            if (!_reconfirm)
            {
                //確認ダイアログ作成
                MainBattleBridge.CreateCommonDialog(
                    null,
                    AlertDefinition.EnumToMessage(AlertDefinition.Message.RECOVERY_QUEST),
                    AlertDefinition.EnumToLabel(AlertDefinition.Label.YES),
                    AlertDefinition.EnumToLabel(AlertDefinition.Label.NO),
                    delegate(IAlert o, int i)
                    {
                        //「NO」を選択したら「バトル放棄ダイアログ」を開く
                        if (i == MainBattleBridge.NEGATIVE_INDEX)
                        {
                            //再確認ダイアログ状態へ
                            _reconfirm = true;

                            //ダイアログを開く
                            OpenConfirmDialog();
                        }
                        //「YES」を選択したらバトル復帰
                        else if (i == MainBattleBridge.POSITIVE_INDEX)
                        {
                            //感応後はなにもしないように
                            Release();

                            //コールバックを実行
                            _recovery();
                        }
                    });
            }
            //最終確認は「バトル放棄ダイアログ」が表示される
            else
            {
                //確認ダイアログ作成
                MainBattleBridge.CreateCommonDialog(
                    null,
                    AlertDefinition.EnumToMessage(AlertDefinition.Message.CONFIRM_DISPOSE_QUEST),
                    AlertDefinition.EnumToLabel(AlertDefinition.Label.DISCARD_SNAPSHOOT),
                    AlertDefinition.EnumToLabel(AlertDefinition.Label.CANCEL),
                    delegate(IAlert o2, int i2)
                    {
                        //「放棄する」を選択したら部屋抜けへ
                        if (i2 == MainBattleBridge.POSITIVE_INDEX)
                        {
                            //感応後はなにもしないように
                            Release();

                            //コールバックを実行
                            _cancel();
                        }
                        //「NO」を選択したらバトル再開ダイアログに戻す
                        else
                        {
                            //再確認ダイアログに戻す
                            _reconfirm = false;

                            //ダイアログを開く
                            ConfirmRecoveryBattle.OpenConfirmDialog();
                        }
                    });
            }
        }

        /// <summary>
        /// Returns without doing anything when the input service has no instance yet, so the back
        /// key is not hooked in that case.
        /// </summary>
        static void EnabledBackHardKey(bool enabled)
        {
            //起動初期はインスタンスが無い可能性を考慮
            if (HardKeyInputService.Instance == null)
                return;

            if(enabled)
            {
                HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
            }
            else
            {
                HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
            }
        }

        /// <summary>
        /// Coroutine that waits each frame until no alert is active, then flips _reconfirm and
        /// reopens. A back press on the resume dialog therefore leads to the discard dialog, and a
        /// press on the discard dialog leads back to the resume dialog.
        /// </summary>
        static IEnumerator WatchAlertStatus()
        {
            _isClosing = true;
            //トランジション中は何もしない
            while(Alert.IsActive)
            {
                yield return null;
            }

            _isClosing = false;

            //反転させる
            _reconfirm = !_reconfirm;

            // OpenConfirmDialog checks _determined, so if a choice was made during the wait,
            // nothing reopens.
            OpenConfirmDialog();
        }

        static void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
        {
            // Skipping presses while a wait is running stops a held key from starting several
            // coroutines that would toggle the dialog repeatedly.
            if(_determined || _isClosing)
                return;

            //長押しした場合、ダイアログの開閉を高速に繰り返してしまうので監視駆動
            UnityUtils.StartCoroutine(WatchAlertStatus);
        }

        /// <summary>
        /// ダイアログ表示データなどを開放する
        /// 即時に実行するので、開放後にキー入力できてしまうロスを防げる
        /// </summary>
        public static void Release()
        {
            // Set before unregistering, so a coroutine still waiting finds _determined set and
            // does not reopen a dialog.
            _determined = true;
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
        }
    }
}
