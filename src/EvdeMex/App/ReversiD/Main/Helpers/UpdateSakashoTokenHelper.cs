using System;
using System.Collections;
using SimpleJSON;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// サカショのトークンをアップデートするヘルパークラス
    /// </summary>
    public static class UpdateSakashoTokenHelper
    {
        /// <summary>
        /// アップデートルーチン
        /// </summary>
        private static Routine mUpdateRoutine;

        /// <summary>
        /// プレイヤートークン
        /// </summary>
        private static string mPlayerToken;

        /// <summary>
        /// コールバック
        /// </summary>
        private static Action<APIError> mCallback;

        /// <summary>
        /// アップデート
        /// </summary>
        public static void Update(Action<APIError> callback)
        {
            // A new update cancels any routine still running, and its callback is dropped without
            // being called.
            Stop();
            mCallback = callback;
            mUpdateRoutine = Routine.Serial(new IEnumerator[] {
                // 1. サカショプレイヤートークンを取得
                RetrieveSakashoPlayerToken(),
                // 2. サカショAPIを使用してトークンを登録
                RegisterSakashoToken(),
                // 処理完了
                Routine.Func(() => Callback())
            });
            UnityUtils.StartCoroutine(mUpdateRoutine);
        }

        /// <summary>
        /// サカショのプレイヤーのトークンを取得
        /// </summary>
        private static IEnumerator RetrieveSakashoPlayerToken()
        {
            // On an error, Callback stops the routine, so the wait loop below does not spin
            // forever. The token stays null.
            mPlayerToken = null;
            SakashoGameServerLinkage.GetLinkagePlayerToken((data) => {
                JSONNode json = JSON.Parse(data);
                mPlayerToken = (string)json["sakasho_player_game_linkage_token"];
            }, (sakashoError) => {
                Callback(new APIError(sakashoError));
            });

            // This waits until the service response sets the token. A token from an earlier run is
            // cleared before the request, so only the fresh token ends the loop.
            while (mPlayerToken == null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// サカショのトークンをリリリに登録
        /// </summary>
        private static IEnumerator RegisterSakashoToken()
        {
            var wait = true;
            var api = new UpdateSakashoTokenAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender) => {
                wait = false;
            }, (sender, apiError) => {
                Callback(apiError);
            });
            // The token is sent only after the previous step has finished waiting, so the step
            // order is what makes it non-null here.
            api.Send(mPlayerToken);
            while (wait)
            {
                yield return null;
            }
        }

        /// <summary>
        /// ストップ
        /// </summary>
        private static void Stop()
        {
            UnityUtils.StopCoroutine(mUpdateRoutine);
            mUpdateRoutine = null;
            mCallback = null;
        }

        /// <summary>
        /// コールバック
        /// </summary>
        private static void Callback(APIError error = null)
        {
            // The callback is cleared by Stop right after it is invoked, so each Update reports at
            // most once.
            if (mCallback != null)
            {
                mCallback(error);
            }
            Stop();
        }
    }
}
