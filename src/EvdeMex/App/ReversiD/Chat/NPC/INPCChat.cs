/*
 * Defines the NPC chat trigger ids and the INPC interface, whose Speak takes one of those ids and
 * returns a bool.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat.NPC
{
    public enum NPCActionID
    {
        //HP 50%以下
        ID1 = 1,
        //Dスイーパー破壊時
        ID2 = 2,
        //Aクロック使用時
        ID3 = 3,
        //角取り時
        ID4 = 4,
        //逆転負け時
        ID5 = 5,
        //被ダメージ時
        ID6 = 6,
        //Bクロック使用時
        ID7 = 7,
        //味方ターン開始時
        ID8 = 8,
        //敵ターン開始時
        ID9 = 9,
        //配置時
        ID10 = 10,
        //初めての配置
        ID11 = 11,
        /// <summary>
        /// UNKNOWN sits at 999, well apart from ids 1 to 11, and no member uses 0, so
        /// default(NPCActionID) matches no named member.
        /// </summary>
        UNKNOWN = 999
    }


    public interface INPC
    {
        bool Speak(NPCActionID id);
    }   
}
