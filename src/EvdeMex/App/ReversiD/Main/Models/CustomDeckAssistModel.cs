/*
 * Deck-assist rule bound to a chosen deck master, which the base checks then enforce. For a master
 * other than UNKNOWN, the title and description come from DeckMasterHelper, with the cost limit
 * appended to the description; for UNKNOWN both stay null.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CustomDeckAssistModel : AbstractDeckAssistModel
    {
        public CustomDeckAssistModel(int assistCost, DeckMaster deckMaster) : base(assistCost)
        {
            Type = DeckAssistType.CUSTOM;
            AssistDecKMaster = deckMaster;
            if (deckMaster != DeckMaster.UNKNOWN)
            {
                Name = DeckMasterHelper.GetName(deckMaster);
                Description = DeckMasterHelper.GetDescription(deckMaster) + "最大cost為" + assistCost + "。";
            }
        }
    }
}
