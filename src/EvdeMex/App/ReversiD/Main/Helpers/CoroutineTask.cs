using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// A GameObject of its own to run coroutines on, so they can be stopped all at once and go
    /// with Destroy; it lives through scene changes.
    /// </summary>
    public class CoroutineTask : MonoBehaviour
    {
        public static CoroutineTask Create(string name)
        {
            var go = new GameObject(name);
            DontDestroyOnLoad(go);
            return go.AddComponent<CoroutineTask>();
        }

        public void Destroy()
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }
    }
}
