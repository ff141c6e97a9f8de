/*
 * Settings asset for one audio resource. It derives the channel name and the bank name the sound
 * belongs to. The hidden fields choose between two kinds of bank name. One is a fixed bank named
 * after its AudioBankType. The other is a dynamic bank built from a key plus an optional
 * AudioDynamicBankType suffix. The inspector Range limits only the startVolume slider.
 */
using EvdeMex.App.ReversiD.Assets;
using AudioType = EvdeMex.App.ReversiD.Assets.AudioType;
using UnityEngine;
using System;

public class AudioResourceSetting : ScriptableObject
{
    [Tooltip("BGM は ogg で stream 設定・キャラボイスなどの短い音で ogg を使いたい場合は ogg で buffer を使用して下さい。")]
    public AudioResourceLoadType loadType;
    [Tooltip("import時にファイルの拡張子によって自動で入力されます")]
    public AudioResourceFormat format;
    [Range(0f, 1f)]
    public float startVolume;

    public bool         loop;
    [Tooltip("true -> MaxCount:10, false -> MaxCount:1 が自動入力されます")]
    public bool         multiPlayable;
    public AudioType    audioType;
    [Tooltip("音ファイルとここの設定が異なると音が鳴らないので注意")]
    public AudioChannelType channelType;

    public string ducking;
    public string limitGroup;

    [HideInInspector]
    public AudioBankType          bank;
    [HideInInspector]
    public AudioDynamicBankType   dynamicBank;
    [HideInInspector]
    public string                 dynamicBankKey;
    [HideInInspector]
    public string                 directory;

    [Multiline][Space]    // Inspector でもちょっと改行を入れる
    [Tooltip("説明が書いてあるとわかりやすい。なくても実装上は影響なし")]
    public string   description;

    public string GetChannel()
    {
        // Joins the two enum names with an underscore. For example, AudioType.BGM gives a channel
        // name that starts with "BGM_".
        return audioType.ToString() + "_" + channelType.ToString();
    }

    /// <summary>
    /// Setting the fixed bank to NONE is what switches GetBankName to dynamic naming.
    /// </summary>
    public bool useDynamicBank { get { return bank == AudioBankType.NONE;} }

    public string GetBankName()
    {
        var bankName = string.Empty;
        // For example, key "c001" with BATTLE gives "c001_BATTLE", the same form AudioUtils builds
        // for battle voice banks. With NONE, the bare key is used and may be empty.
        if (useDynamicBank) {
            bankName = dynamicBankKey;
            if (dynamicBank != AudioDynamicBankType.NONE) {
                bankName += "_" + dynamicBank.ToString();
            }
        } else {
            bankName = bank.ToString();
        }

        return bankName;
    }
}
