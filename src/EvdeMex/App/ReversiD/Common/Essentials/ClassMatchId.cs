/*
 * Class match tiers. ALL is 1, BR_3 starts at 2 and the rest count up by one, so DI_0 ends at 21.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    // クラスマの種類
    public enum ClassMatchId
    {
        UNKNOWN,
        ALL = 1,
        BR_3 = 2,
        BR_2,
        BR_1,
        BR_0,
        SI_3,
        SI_2,
        SI_1,
        SI_0,
        GO_3,
        GO_2,
        GO_1,
        GO_0,
        PL_3,
        PL_2,
        PL_1,
        PL_0,
        DI_3,
        DI_2,
        DI_1,
        DI_0
    }
}
