/*
 * Runs the cache-clearing flows as coroutines driven by alerts on a Stage. StartClearAll asks
 * twice through clear-cache alerts. It then locks the stage, tears down audio, deletes cached data
 * through DoClearAll, unloads unused assets and can restart audio. StartClearUnusedAssets asks
 * once and shows a progress view while the unused asset-bundle cache is cleaned. Each flow polls,
 * once per frame, a flag that the alert callback sets, so the coroutine only moves on after that
 * callback runs. One reusable 0.1-second wait, mDelay, is shared by both flows.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Cache
{
    public static class CacheClearController
    {
        static WaitForSeconds mDelay;

        static CacheClearController()
        {
            mDelay = new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// The stage is unlocked before the first alert so it can take input. It is unlocked again
        /// at the end whatever the answers were, including after clearing locks it.
        /// </summary>
        public static IEnumerator StartClearAll(Stage container, bool initializeAudio = true)
        {
            bool doCacheClear = false;
            var isCacheClearAlertFinished = false;

            ApplicationUtils.UnlockStage(container);

            AlertsFactory.CreateClearCache(container, false, (alert, index) =>
            {
                isCacheClearAlertFinished = true;
                doCacheClear = alert.IsSelectPositive;
            });

            while (!isCacheClearAlertFinished) yield return null;

            if (doCacheClear == true)
            {
                // Both flags are reset so the second alert, created with true as its second
                // argument, is waited on afresh rather than passing through on the first answer.
                isCacheClearAlertFinished = false;
                doCacheClear = false;

                AlertsFactory.CreateClearCache(container, true, (alert, index) =>
                {
                    isCacheClearAlertFinished = true;
                    doCacheClear = alert.IsSelectPositive;
                });

                while (!isCacheClearAlertFinished) yield return null;

                if (doCacheClear == true)
                {
                    ApplicationUtils.LockStage(container, true, true);

                    yield return mDelay;
                    // Audio is torn down before any cache files are deleted. It is only brought
                    // back afterwards when initializeAudio is true.
                    yield return AudioManager.TearDown();
                    DoClearAll();

                    yield return mDelay;
                    yield return STResources.UnloadUnusedAssets();

                    if (initializeAudio == true)
                    {
                        yield return AudioManager.Initialize(null);

                        // The mute states are reapplied from device settings before the login
                        // sound bank is reloaded and background music restarted.
                        AudioUtils.MuteSE(!DeviceSetting.EnabledSE);
                        AudioUtils.MuteBGM(!DeviceSetting.EnabledBGM);
                        yield return AudioUtils.LoadBank(AudioBankType.EMBED_LOGIN);

                        AudioUtils.PlayBGM("mus012");
                    }
                }
            }

            ApplicationUtils.UnlockStage(container);
        }

        /// <summary>
        /// Deletes, in this order, the API card, card master and current user caches, Unity's
        /// Caching cache, the asset bundle cache, some prefs, and the quest and PvP battle
        /// snapshots. An exception stops the remaining deletions and is swallowed, so callers see
        /// no failure.
        /// </summary>
        public static void DoClearAll()
        {
            try
            {
                APICardCache.DeleteCacheFile();
                CardMasterCache.DeleteCacheFile();
                UserCache.DeleteCacheFile(UserPrefs.UserId);
                Caching.ClearCache();

                AssetBundleCacheManager.CleanCache();

                UserPrefs.DeleteUnimpotantPrefs();
                BattleSnapShoot.DeleteQuestSnapShoot();
                BattleSnapShoot.DeletePvPSnapShoot();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike StartClearAll, the stage is only locked and unlocked when the user confirms; on
        /// decline the stage is left as it was.
        /// </summary>
        public static IEnumerator StartClearUnusedAssets(Stage container)
        {
            bool waiting = true;
            bool doCacheClear = false;

            AlertsFactory.CreateClearCacheUnused(container, (alert, index) =>
            {
                waiting = false;
                doCacheClear = alert.IsSelectPositive;
            });

            while (waiting) yield return null;

            if (doCacheClear == true)
            {
                ApplicationUtils.LockStage(container, true, true);

                CacheRemovingView removingView_mc = new CacheRemovingView();

                container.addChildAt(removingView_mc, int.MaxValue);

                yield return mDelay;
                // The cleaner reports progress through the callback, which is copied straight onto
                // the view while this coroutine waits for it to finish.
                yield return UnityUtils.StartCoroutine(
                    AssetBundleCacheManager.CleanUnusedCache((progress) =>
                        {
                            removingView_mc.Progress = progress;
                        }
                    )
                );
                yield return mDelay;

                // The progress view is destroyed and detached before the stage is unlocked.
                removingView_mc.Destroy();
                container.removeChild(removingView_mc);

                ApplicationUtils.UnlockStage(container);
            }
        }
    }
}
