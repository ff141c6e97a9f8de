/*
 * A MonoBehaviour that calls OnUpdate roughly thirty times a second from a coroutine started in
 * Start, until the component is destroyed.
 */
using System.Collections;

using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class Loop : MonoBehaviour
    {
        public System.Action OnUpdate;
        private float frame = 30;

        private void Start()
        {
            StartCoroutine("LoopAction");
        }

        private IEnumerator LoopAction()
        {
            while (true)
            {
                // frame is a float, so 1 / frame is about 0.033 seconds and not integer zero.
                yield return new WaitForSeconds(1 / frame);
                if (OnUpdate != null) { OnUpdate(); }
            }
        }

        public void Dispose()
        {
            // Destroying the component also stops its coroutine; the GameObject itself stays.
            Destroy(this);
        }
    }
}
