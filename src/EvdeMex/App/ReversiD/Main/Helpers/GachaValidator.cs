/*
 * Checks whether a gacha draw may proceed for each payment type. Every method tests the normal and
 * reinforce box slot limits first, so MAX_BOX_SLOT takes precedence over any currency shortage.
 * The cost comparisons are strict, so a balance equal to the cost passes.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class GachaValidator
    {
        public static GachaDisableReason ValidatePremium(int needStarPiece)
        {
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }
            // VC is the balance compared with the star piece cost. For example, VC 5 with a cost
            // of 5 returns OK, and VC 4 returns SHORT_STARPIECE.
            if (UserManager.Instance.User.VC < needStarPiece)
            {
                return GachaDisableReason.SHORT_STARPIECE;
            }
            return GachaDisableReason.OK;
        }
        public static GachaDisableReason ValidateEventCoin(long needEventCoin, long eventCoin)
        {
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }
            // Unlike the other methods, the balance comes from the caller instead of the user
            // model.
            if (eventCoin < needEventCoin)
            {
                return GachaDisableReason.SHORT_EVENTCOIN;
            }
            return GachaDisableReason.OK;
        }
        public static GachaDisableReason ValidateGold(int needGold)
        {
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }
            if (UserManager.Instance.User.Gold < needGold)
            {
                return GachaDisableReason.SHORT_GOLD;
            }
            return GachaDisableReason.OK;
        }
        /// <summary>
        /// A free draw has no cost, so only the box slot limit can block it.
        /// </summary>
        public static GachaDisableReason ValidateFree()
        {
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }
            return GachaDisableReason.OK;
        }
    }
}
