/*
 * Turns runtime exceptions logged in a player build into an in-app error report alert. It
 * subscribes a log handler while the component is enabled and removes it when the component is
 * disabled.
 */
using UnityEngine;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Main.Helpers;
public class ErrorLogger : MonoBehaviour {

    void OnEnable() {
        //エディタ起動中はハンドルしない
        if (Application.isEditor) return;
        //ログ欄に表示されているエラーを受け取るぜ
        Application.logMessageReceived += HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type) {
        try {
            // Only exceptions reach the alert; errors, warnings and plain logs are ignored.
            if (type == LogType.Exception) {
                string str = string.Format("[ Exception ]\n\t{0}\n\n\t---------------------------------------\n\n\t[ Stack Trace ]\n\t{1}\n", logString, stackTrace);
                ApplicationMain.Instance.ShowErrorReportAlert(logString, str);
            }
            
        } catch (System.Exception) {}
    }

    void OnDisable() {
        //登録を解除
        Application.logMessageReceived -= HandleLog;
    }
}
