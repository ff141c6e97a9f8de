/*
 * Keys naming two card-box caches: deck editing and power-up material.
 */
namespace EvdeMex.App.ReversiD.Caches
{
    public enum CardBoxCacheKey
    {
        DECK_EDIT,
        POWER_UP_MATERIAL,
    }
}
