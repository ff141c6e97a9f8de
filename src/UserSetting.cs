    /// <summary>
    /// Lists the keys of the user settings; UNKNOWN comes first, so it is the default value.
    /// </summary>
    public enum UserSetting
    {
        UNKNOWN,
        OPERATING_PUSH_NOTIFICATION,
        BATTLE,
        BATTLE_EFFECT,
        BGM,
        SE,
        VOICE,
        VIBRATION,
        STAMP,
    }
