/*
 * Static shortcuts over AudioManager for loading, unloading, playing, stopping and muting sounds.
 * Bank and event names are built as strings. Enum values turn into their names, character voice
 * banks take the form id_MAIN or id_BATTLE, and title calls are parsed from a dotted event name.
 * Load methods return the bank operations defined alongside for callers to wait on. Stop methods
 * hand back AudioManager's yield instruction. The BGM helpers stop every BGM-typed source before
 * starting a different event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;

public static class AudioUtils
{
    /// <summary>
    /// This is a public static field, not a constant, so any caller can change it at run time.
    /// </summary>
    public static float DEFAULT_VOLUME = 1f;

    #region Tag Utils
    //------------------------------------------------------------------------------------
    // $(Bank) ロードアンロード
    //------------------------------------------------------------------------------------
    public static AudioLoadBankOperation LoadBank(AudioBankType bankType)
    {
        // The enum name becomes the bank name, matching AudioResourceSetting.GetBankName for a
        // fixed bank.
        return AudioManager.LoadBankAsync(bankType.ToString());
    }

    /// <summary>
    /// Converts each enum value to its name so the string-based AudioLoadBanksOperation can load
    /// them. An empty array yields an operation with no banks.
    /// </summary>
    public static AudioLoadBanksOperation LoadBanks(params AudioBankType[] bankTypes)
    {
        var length = bankTypes.Length;
        var names = new string[length];
        for (var i = 0; i < length; ++i) {
            names[i] = bankTypes[i].ToString();
        }

        return new AudioLoadBanksOperation(names);
    }

    public static AudioLoadBanksOperation LoadBanks(params string[] bankNames)
    {
        // Names pass through unchanged. Null entries are dropped by AudioLoadBanksOperation and
        // counted as completed.
        return new AudioLoadBanksOperation(bankNames);
    }

    public static void UnloadBank(AudioBankType bankType)
    {
        AudioManager.UnloadBank(bankType.ToString());
    }

    public static void UnloadBanks(params AudioBankType[] bankTypes)
    {
        // Unloads in array order, using the same enum-to-name conversion as LoadBank.
        foreach (var bankType in bankTypes) UnloadBank(bankType);
    }

    public static void UnloadBanks(params string[] bankNames)
    {
        foreach (var bankName in bankNames) AudioManager.UnloadBank(bankName);
    }
    #endregion

    #region TitleCall Utils
    //------------------------------------------------------------------------------------
    // タイトルコールのロード・アンロード・再生
    //------------------------------------------------------------------------------------
    public static AudioLoadBankOperation LoadTitleCall(string titleCallEventName)
    {
        // Takes the second dot-separated part as the bank name, so "call.TC_001" loads bank
        // "TC_001". A name without a dot throws IndexOutOfRangeException.
        string bankName = titleCallEventName.Split('.')[1];
        return AudioManager.LoadBankAsync(bankName);
    }

    public static AudioSource PlayTitleCall(string titleCallEventName)
    {
        string[] iden = titleCallEventName.Split ('.');
        // The event name is that same part with underscores removed and lowercased. For example,
        // "call.TC_001" plays "tc001", while its bank is "TC_001".
        string eventName = iden[1].Replace("_", string.Empty).ToLower ();
        return AudioManager.PlayAudioEvent (eventName);
    }

    public static void UnloadTitleCall(string titleCallEventName)
    {
        // Must derive the same bank name as LoadTitleCall so that the load is undone.
        string bankName = titleCallEventName.Split('.')[1];
        AudioManager.UnloadBank(bankName);
    }
    #endregion

    #region BattleVoice Utils
    //------------------------------------------------------------------------------------
    // BattleVoice のロード・アンロード・再生
    //------------------------------------------------------------------------------------
    public static AudioSource PlayBattleVoice(string voiceId, string voiceType)
    {
        // For example, voiceId "c001" with voiceType "win" plays event "c001_win".
        var eventName = voiceId + "_" + voiceType;
        return AudioManager.PlayAudioEvent(eventName);
    }

    public static AudioLoadBanksOperation LoadBattleVoiceBanks(params string[] voiceIds)
    {
        var length = voiceIds.Length;
        var names = new string[length];
        for (var i = 0; i < length; ++i) {
            // Produces the dynamic bank name AudioResourceSetting.GetBankName gives for key
            // voiceId and type BATTLE, for example "c001_BATTLE".
            names[i] = voiceIds[i] + "_" + AudioDynamicBankType.BATTLE.ToString();
        }

        return new AudioLoadBanksOperation(names);
    }

    public static void UnloadBattleVoiceBanks(params string[] voiceIds)
    {
        foreach (var voiceId in voiceIds) {
            // Rebuilds exactly the names LoadBattleVoiceBanks produced, so each load has a
            // matching unload.
            var bankName = voiceId + "_" + AudioDynamicBankType.BATTLE.ToString();
            AudioManager.UnloadBank(bankName);
        }
    }
    #endregion

    #region MainVoice Utils
    //------------------------------------------------------------------------------------
    // MainVoice のロード・アンロード・再生
    //------------------------------------------------------------------------------------
    public static AudioSource PlayMainVoice(string voiceId)
    {
        // Uses a fixed "_detail" suffix, for example "c001_detail".
        var eventName = voiceId + "_detail";
        return AudioManager.PlayAudioEvent(eventName);
    }

    public static AudioLoadBankOperation LoadMainVoiceBank(string charaId)
    {
        // Same id_MAIN form as AudioResourceSetting's dynamic bank names. UnloadMainVoiceBank must
        // build the identical string.
        var bankName = charaId + "_" + AudioDynamicBankType.MAIN.ToString();
        return AudioManager.LoadBankAsync(bankName);
    }

    public static void UnloadMainVoiceBank(string charaId)
    {
        var bankName = charaId + "_" + AudioDynamicBankType.MAIN.ToString();
        AudioManager.UnloadBank(bankName);
    }
    #endregion

    #region Diagnosis Utils
    /// <summary>
    /// 診断の音を再生する
    /// </summary>
    /// <param name="resultId">result_id</param>
    /// <param name="isDecision">選択ボイスか確定ボイスならtrue</param>
    /// <returns>AudioSource</returns>
    public static AudioSource PlayDiagnosisVoice(int resultId, bool isDecision)
    {
        var charaId = Diagnosis.GetCharaId(resultId);
        // resultId 1 with isDecision true plays "g714_decision". A resultId outside 1–9 gets an
        // empty id and plays "_select" or "_decision".
        var eventId = charaId + "_" + (isDecision ? Diagnosis.DECISION : Diagnosis.SELECT);
        return AudioManager.PlayAudioEvent(eventId);
    }
    #endregion

    #region BGM Utils
    //------------------------------------------------------------------------------------
    // BGM Related Methods
    //------------------------------------------------------------------------------------

    /// <summary>
    /// BGMを再生する。同じなら何もせず、別のものが流れていたら開始させる。
    /// </summary>
    /// <param name="bgmName">BGM名</param>
    /// <returns>AudioSource</returns>
    public static AudioSource PlayBGM(string bgmName)
    {
        AudioSource bgmAudioSource;
        // If an event with this name is already playing, its source is returned, so the track does
        // not restart.
        if (AudioManager.IsPlaying(bgmName, out bgmAudioSource))
        {
            return bgmAudioSource;
        }

        // 再生中のものがあれば止める
        StopBGM();

        // The instruction from StopBGM is not awaited, so the new event starts while earlier BGM
        // sources may still be stopping. StopAndPlayBGM waits instead.
        return AudioManager.PlayAudioEvent(bgmName);
    }

    /// <summary>
    /// BGMを停止する
    /// </summary>
    public static CustomYieldInstruction StopBGM()
    {
        return AudioManager.StopAudioSourcesWithType(AudioType.BGM);
    }

    public static bool IsPlayingBGM()
    {
        return AudioManager.IsPlayingWithType(AudioType.BGM);
    }

    public static string GetPlayingBGMName()
    {
        // Reports the clip name of the first BGM source AudioManager lists. Returns null when that
        // list is null or empty.
        List<AudioSource> bgmAudioSources = AudioManager.GetPlayingEventsWithType(AudioType.BGM);
        if (bgmAudioSources != null && bgmAudioSources.Count != 0)
        {
            var bgmName = bgmAudioSources[0].clip.name;
            return bgmName;
        }
        else
        {
            return null;
        }
    }

    public static IEnumerator StopAndPlayBGM(string bgmName)
    {
        AudioSource AudioSource;
        // Coroutine version of PlayBGM. It ends at once if the event is already playing.
        if (AudioManager.IsPlaying(bgmName, out AudioSource)) yield break;

        if (IsPlayingBGM())
        {
            var stopBGM = AudioUtils.StopBGM();
            // Yields one frame at a time until the stop instruction stops waiting, so the new BGM
            // starts only after the old one has stopped.
            while(stopBGM.keepWaiting)
                yield return null;
        }

        // The new source is discarded here. Callers that need it use PlayBGM instead.
        AudioManager.PlayAudioEvent(bgmName);
    }

    /// <summary>
    /// BGMをミュートにする
    /// </summary>
    public static void MuteBGM(bool mute)
    {
        AudioManager.SetMute(AudioType.BGM, mute);
    }
    #endregion

    #region SE Utils
    //------------------------------------------------------------------------------------
    // SE Related Methods
    //------------------------------------------------------------------------------------

    private static AudioType[] m_SEAudioTypes = new AudioType[] { AudioType.SE, AudioType.JINGLE };

    /// <summary> 
    /// SEをミュートにする 
    /// ジングルもここでやります
    /// </summary>
    public static void MuteSE(bool mute)
    {
        // Muting covers both SE and JINGLE, while StopSE stops only SE and jingles have their own
        // StopJingle.
        foreach (AudioType audioType in m_SEAudioTypes)
        {
            AudioManager.SetMute(audioType, mute);
        }
    }

    /// <summary> 
    /// SEを止める
    /// </summary>
    public static CustomYieldInstruction StopSE()
    {
        return AudioManager.StopAudioSourcesWithType(AudioType.SE);
    }

    /// <summary> 
    /// ジングルを止める
    /// </summary>
    public static CustomYieldInstruction StopJingle()
    {
        return AudioManager.StopAudioSourcesWithType(AudioType.JINGLE);
    }
    #endregion

    #region Voice Utils
    //------------------------------------------------------------------------------------
    // Voice Related Methods
    //------------------------------------------------------------------------------------
    /// <summary> 
    /// voiceをミュートにする
    /// </summary>
    public static void MuteVOICE(bool mute)
    {
        AudioManager.SetMute(AudioType.VOICE, mute);
    }

    /// <summary> 
    /// ボイスを止める
    /// </summary>
    public static CustomYieldInstruction StopVoice()
    {
        return AudioManager.StopAudioSourcesWithType(AudioType.VOICE);
    }
    #endregion

}
