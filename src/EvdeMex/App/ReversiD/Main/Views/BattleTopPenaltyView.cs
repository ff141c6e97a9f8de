/*
 * Shows the PvP cool-time countdown, or, once the cool time is over, the button for receiving the
 * match result. Setup activates one of the two child objects according to isPenaltyNow and wires
 * both buttons. While the penalty is active, Setup also starts a coroutine that takes one second
 * off the remaining milliseconds each second and rewrites the minute and second texts. Reaching
 * zero does not switch states; only EndPanalty swaps to the result button and stops the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvdeMex.App.ReversiD.UGUI;
using UnityEngine.Events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using TMPro;
using EvdeMex.App.ReversiD.Common.Essentials;
using Zenject;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Views
{
    //================================================================================
    // PVPクールタイムViewクラス
    //================================================================================
    public class BattleTopPenaltyView : UGUIView
    {
        #region --- privateフィールド ---
        /// <summary>
        /// Held in milliseconds; it is passed to TimeSpan as milliseconds and reduced by 1000 per
        /// tick.
        /// </summary>
        int mRestTime; // クールタイムの残り時間
        UnityAction mResultSelectCallback;
        UnityAction mPvPPenaltyCallback;
        #endregion


        #region --- 表示オブジェクト ---
        GameObject mAIBatlte; // 「AIにダイレクト対戦を挑む」ボタン
        TextMeshProUGUI mMinutes; // 残り時間(分)
        TextMeshProUGUI mSeconds; // 残り時間(秒)
        GameObject mAIBatlteEnd; // 「試合結果を受け取る」ボタン
        #endregion


        #region --- コンストラクタ ---
        //================================================================================
        // BattleTopPenaltyView
        //================================================================================
        public BattleTopPenaltyView() : base()
        {

        }
        #endregion


        #region --- publicメソッド ---
        /// <summary>
        /// Both buttons are wired regardless of the initial state, so EndPanalty can switch to the
        /// result button without another Setup.
        /// </summary>
        public void Setup(bool isPenaltyNow, int restTime, UnityAction resultSelectCallback, UnityAction pvpPenaltyCallback)
        {
            // 初期化完了のフラグが立っていなければここでやる
            Setup();

            mRestTime = restTime;

            mPvPPenaltyCallback = pvpPenaltyCallback;

            mResultSelectCallback = resultSelectCallback;

            // クールタイム状態ボタンの番号を入れる
            mAIBatlte = transform.Find("AIBattle").gameObject;
            mMinutes = mAIBatlte.transform.Find("Minutes").GetComponent<TextMeshProUGUI>();
            mSeconds = mAIBatlte.transform.Find("Seconds").GetComponent<TextMeshProUGUI>();
            // Fills the texts immediately so the starting time shows before the first tick. It
            // also clamps a negative restTime to 0.
            SetRestTime();

            // 試合結果を受け取るボタンの番号を入れる
            mAIBatlteEnd = transform.Find("AIBattleEnd").gameObject;

            // 常時クールタイム状態とクールタイム終了状態のときの処理
            // クールタイム中
            if (isPenaltyNow)
            {
                mAIBatlte.SetActive(true);
                mAIBatlteEnd.SetActive(false);
            }
            // クールタイム終了
            else
            {
                mAIBatlte.SetActive(false);
                mAIBatlteEnd.SetActive(true);
            }

            // クールタイムが終わってるけど試合はまだ受け取ってないときのボタンのコールバックを登録
            var resultBtn = mAIBatlteEnd.GetComponent<Button>();
            if (resultBtn != null && mResultSelectCallback != null)
            {
                resultBtn.onClick.AddListener(mResultSelectCallback);
            }

            // クールタイム中表示のボタンのコールバックを登録
            var pvpPenaltyBtn = mAIBatlte.GetComponent<Button>();
            if (pvpPenaltyBtn != null && mPvPPenaltyCallback != null)
            {
                pvpPenaltyBtn.onClick.AddListener(mPvPPenaltyCallback);
            }

            // クールタイム中なら毎秒クールタイムの残り時間を減らす
            if (isPenaltyNow)
            {
                // The countdown runs until EndPanalty stops it or the GameObject is deactivated or
                // destroyed. At zero it keeps showing 0 and 0.
                StartCoroutine(StartCountDown());
            }
        }
        #endregion

        #region --- publicメソッド ---
        //================================================================================
        // クールタイムの終了を通知
        //================================================================================
        public void EndPanalty()
        {
            mAIBatlte.SetActive(false);
            mAIBatlteEnd.SetActive(true);
            // Stops every coroutine on this component, which here means the countdown.
            StopAllCoroutines();
        }
        #endregion


        #region --- privateメソッド ---
        //================================================================================
        // PVPクールタイムを1秒減らすコルーチン
        //================================================================================
        IEnumerator StartCountDown()
        {
            var wait = new WaitForSeconds(1.0f);
            while (true)
            {
                // The first decrement comes one full second after Setup, so the starting value
                // stays on screen for a second.
                yield return wait;

                // クールタイムを現在の残りクールタイムから1秒減らす
                mRestTime -= 1000;
                SetRestTime();
            }
        }

        //================================================================================
        // PVPクールタイムを表示にセットする処理
        //================================================================================
        void SetRestTime()
        {
            // クールタイムが0未満なら0で固定
            if (mRestTime < 0)
            {
                // Clamping keeps TimeSpan from producing negative minute and second values once
                // the countdown passes zero.
                mRestTime = 0;
            }
            // Only the Minutes and Seconds parts are shown, and neither is zero-padded. 125000 ms
            // shows as 2 and 5, 65000 ms as 1 and 5, and 3725000 ms (1 h 2 min 5 s) also shows as
            // 2 and 5 because hours are dropped.
            var penalty = new System.TimeSpan(0, 0, 0, 0, mRestTime);

            // 分と秒をセットする
            mMinutes.SetText(penalty.Minutes.ToString());
            mSeconds.SetText(penalty.Seconds.ToString());
        }
        #endregion
    }
}
