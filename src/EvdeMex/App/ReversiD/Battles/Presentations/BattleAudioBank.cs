/*
 * Loads the audio banks and battle voice banks as coroutines and records what was loaded in static
 * lists, so UnoadAll can release it all together. LoadBank and LoadBanks add each bank type to
 * _loadedAudioBanks before they request the load. WaitLoadBank turns a load request into a
 * coroutine that yields one frame at a time while keepWaiting is true. LoadVoice skips ids that
 * are already recorded, so a voice is requested once until UnoadAll clears the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// A pair of a character id and a voice id. Its static helpers compare and hash both fields.
    /// </summary>
    public struct CharaVoice
    {
        public string CharaId;

        public string VoiceId;

        public static int GetHashCode(CharaVoice bx)
        {
            // Hashes the two ids with XOR. A null id throws here.
            return (bx.CharaId.GetHashCode() ^ bx.VoiceId.GetHashCode()).GetHashCode();
        }

        public static bool Equals(CharaVoice b1, CharaVoice b2)
        {
            return EqualityComparer<CharaVoice>.Default.Equals(b1, b2);
        }
    }

    public static class BattleAudioBank
    {
        static List<string> _loadedVoiceIds = new List<string>();
        static List<AudioBankType> _loadedAudioBanks = new List<AudioBankType>();
        static List<string> _loadedAudioBankNames = new List<string>();

        public static IEnumerator LoadStartUpBank()
        {
            return WaitLoadBank(LoadBank(AudioBankType.BATTLE_BEGIN));
        }

        /// <summary>
        /// バトル画面アセットを読み込む前に必ず読み込む
        /// </summary>
        public static IEnumerator LoadBasicBank()
        {
            if (ApplicationSettings.IsGameModeFirstPlay)
            {
                // On a first play, the global, BGM and opening banks go straight to AudioUtils and
                // are not recorded, so UnoadAll leaves them loaded. The battle banks are recorded
                // and then waited on through Routine2.Serial.
                return Routine2.Serial(
                    WaitLoadBank(AudioUtils.LoadBanks(
                        AudioBankType.EMBED_GLOBAL,
                        AudioBankType.EMBED_BGM,
                        AudioBankType.EMBED_OPENING)),
                    WaitLoadBank(LoadBanks(
                        AudioBankType.EMBED_BATTLE_MAIN,
                        AudioBankType.EMBED_BATTLE_END)));
            }
            else
            {
                return
                    WaitLoadBank(LoadBanks(
                        AudioBankType.BATTLE_MAIN,
                        AudioBankType.EMBED_BATTLE_MAIN,
                        AudioBankType.BATTLE_END,
                        AudioBankType.EMBED_BATTLE_END,
                        AudioBankType.MAIN_BATTLE));

            }
        }

        private static IEnumerator WaitLoadBank(CustomYieldInstruction request)
        {
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static IEnumerator LoadVoice(string[] voiceIds)
        {
            // ロード済みのものは除く
            List<string> newVoiceIds = new List<string>();
            foreach (var id in voiceIds)
            {
                // The list is updated inside the loop, so a duplicate id in voiceIds is also
                // requested only once. For example, ["a","a"] requests just "a".
                if (!_loadedVoiceIds.Contains(id))
                {
                    newVoiceIds.Add(id);
                    _loadedVoiceIds.Add(id);
                }
            }
            // Runs even when every id was already loaded, passing an empty array.
            var request = AudioUtils.LoadBattleVoiceBanks(newVoiceIds.ToArray());
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static IEnumerator LoadVoiceForOpeningBattle()
        {
            string[] voiceIds = new[] { "g809b", "d804b", "d805b", "g807b" };
            return LoadVoice(voiceIds);
        }

        public static void UnoadAll()
        {
            AudioUtils.UnloadBanks(_loadedAudioBanks.ToArray());
            // Each list is cleared after its unload, so the next battle loads everything again.
            _loadedAudioBanks.Clear();

            AudioUtils.UnloadBattleVoiceBanks(_loadedVoiceIds.ToArray());
            _loadedVoiceIds.Clear();

            AudioUtils.UnloadBanks(_loadedAudioBankNames.ToArray());
            _loadedAudioBankNames.Clear();
        }

        static AudioLoadBankOperation LoadBank(AudioBankType bankType)
        {
            // Recorded on every call, so loading the same bank twice lists it twice.
            _loadedAudioBanks.Add(bankType);
            return AudioUtils.LoadBank(bankType);
        }

        static AudioLoadBanksOperation LoadBanks(params AudioBankType[] bankTypes)
        {
            foreach (var bank in bankTypes)
            {
                _loadedAudioBanks.Add(bank);
            }
            return AudioUtils.LoadBanks(bankTypes);
        }
    }
}
