/*
 * Rarity values in steps of ten, from RATE_1 at 10 to RATE_10 at 100. RATE_6_1 to RATE_9_1 sit one
 * above their base, so RATE_7_1 is 71.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum Rarity
    {
        UNKNOWN,
        RATE_1 = 10,
        RATE_2 = 20,
        RATE_3 = 30,
        RATE_4 = 40,
        RATE_5 = 50,
        RATE_6 = 60,
        RATE_6_1 = 61,
        RATE_7 = 70,
        RATE_7_1 = 71,
        RATE_8 = 80,
        RATE_8_1 = 81,
        RATE_9 = 90,
        RATE_9_1 = 91,
        RATE_10 = 100
    }
}
