/*
 * Gets one latitude and longitude reading from Unity's location service as a coroutine. Nothing
 * runs until the returned enumerator is iterated. If location is not enabled, the coroutine first
 * asks for the fine-location permission through AndroidPermissionHelper. It then starts the
 * service and polls once per second while it initializes, up to a deadline derived from
 * StaticData's FriendNearTimeoutSeconds. Finally it reports either the coordinates or a message
 * through the callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public class LocationHelper
    {
        private const float DEFAULT_ACCURACY = 10f;
        
        public LocationHelper()
        {
            
        }
        
        public bool IsEnabledByUser => Input.location.isEnabledByUser;

        public float Latitude => Input.location.lastData.latitude;
        public float Longitude => Input.location.lastData.longitude;

        public IEnumerator RetrieveLocation(float desiredAccuracyInMeters, System.Action<float, float> successCallback, System.Action<string> failureCallback)
        {
            return RetrieveLocationInternal(desiredAccuracyInMeters, successCallback, failureCallback);
        }
        
        private IEnumerator RetrieveLocationInternal(float desiredAccuracyInMeters, System.Action<float, float> successCallback, System.Action<string> failureCallback)
        {
            // The Android permission is requested only when the device reports location as not
            // enabled. The check's result replaces the flag, and IsEnabledByUser is not read
            // again.
            bool permitted = IsEnabledByUser;
            if (!permitted)
            {
                yield return AndroidPermissionHelper.Check(
                    Permission.FineLocation,
                    (result) => { permitted = result; }
                );
                if (!permitted)
                {
                    // ユーザが許可しない場合ここに来る
                    failureCallback("位置情報服務未開啟。請將裝置的位置情報服務設定為開啟並且允許應用程式使用。");
                    yield break;
                }
            }

            if (desiredAccuracyInMeters <= 0f)
            {
                desiredAccuracyInMeters = DEFAULT_ACCURACY;
            }
            // 周辺ユーザー検索で設定している位置情報除法の有効時間タイムアウトまでに位置情報を取得できなければエラー
            Input.location.Start(desiredAccuracyInMeters);
            // With a FriendNearTimeoutSeconds of 30, this allows 25 one-second polls. A value of 5
            // or less skips the loop and reports the timeout message at once.
            int maxWait = StaticData.Instance.FriendNearTimeoutSeconds - 5;

            WaitForSeconds wait = new WaitForSeconds(1);
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                yield return wait;
                maxWait--;
            }

            if (maxWait < 1)
            {
                Input.location.Stop();
                failureCallback("超過指定時間未能取得位置情報，請稍後再試。\n\n請將裝置的位置情報服務設定為開啟並且允許應用程式使用。");
                yield break;
            }
            // Reached only when initialization ended before the deadline. Failed gets its own
            // message, while any other status falls through to success.
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                Input.location.Stop();
                failureCallback("無法取得位置情報。請將裝置的位置情報服務設定為開啟並且允許應用程式使用。");
                yield break;
            }
 
            // The service is stopped here on success, as on the failure paths above.
            successCallback(Latitude, Longitude);
            Input.location.Stop();            
        }
    }
}
