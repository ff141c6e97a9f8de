namespace EvdeMex.App.ReversiD.Common.Essentials
{
    // スキルが発動するタイミング（機会）
    public enum SkillTiming
    {
        /// <summary>
        /// PLACED is the first member, so a default value is the placement timing.
        /// </summary>
        PLACED, //配置時
        FLIP, //反転時
        END //ターン終了時
    }
}
