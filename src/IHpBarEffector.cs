/*
 * One coroutine taking a turn count, an optional delay and a count defaulting to zero.
 */
using System.Collections;

public interface IHpBarEffector
{
    IEnumerator GoToHPBar(int turnCount, float delay = 0f, int count = 0);
}
