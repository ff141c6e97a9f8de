/*
 * Implements IStaticData with a CardTypeString that returns a new, empty JSON object on every
 * read.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public class MockStaticData : IStaticData
    {
        public JSONNode CardTypeString
        {
            get
            {
                return new JSONClass();
            }
        }

        public MockStaticData()
        {
        }
    }
}
