namespace EvdeMex.App.ReversiD.Chat.NPC
{ 
    ///<summary>
    ///発言の偏りを生み出す値
    ///</summary>
    public enum SpeechCenterType
    {
        //おしゃべり
        TALKATIVE = 0,
        /// <summary>
        /// Values run 0, 1, 2, from most to least talkative.
        /// </summary>
        NORMAL,
        RETICENT,
    }
}
