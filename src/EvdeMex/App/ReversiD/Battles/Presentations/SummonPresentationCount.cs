using System.Collections;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// How many summon presentations of a turn began and how many are over, to wait for all.
    /// </summary>
    public class SummonPresentationCount
    {
        public int presentationCount;
        public int finishedPresentationCount;

        public IEnumerator WaitSummonPresentation()
        {
            while (finishedPresentationCount < presentationCount)
            {
                yield return null;
            }
        }
    }
}
