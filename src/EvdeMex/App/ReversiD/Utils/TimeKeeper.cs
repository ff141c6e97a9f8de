/*
 * Lets a coroutine wait until Complete is called: Wait yields null each step until the flag is
 * set, and nothing resets it.
 */
using System.Collections;

namespace EvdeMex.App.ReversiD.Utils
{
    public class TimeKeeper
    {
        public bool IsComplete { get; private set; } = false;

        public void Complete()
        {
            IsComplete = true;
        }

        public IEnumerator Wait()
        {
            while (!IsComplete)
            {
                yield return null;
            }
        }

    }
}
