/*
 * Battle card contract that extends ICard with leader, helper, summon and placement data. It adds
 * cloning, with or without a new unique id, plus simple JSON output and test and debug helpers.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface IBattleCard : ICard
    {
        bool IsLeader { get; set; }
        bool IsHelper { get; set; }
        int AtlasIndex { get; set; }
        bool IsSummoned { get; }
        int PutIndex { get; }
        IBattleCard Clone();
        IBattleCard CloneWithNewUqid(string newUqID);
        JSONClass ToJSON_simple();
        bool Equals_ForTest(object obj);
        string ToDebugString();
    }
}
