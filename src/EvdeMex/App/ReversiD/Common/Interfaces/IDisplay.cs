using System.Collections;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    /// <summary>
    /// Something shown on the screen that appears and disappears as a coroutine and is destroyed
    /// when done.
    /// </summary>
    public interface IDisplay
    {
        IEnumerator Show();
        IEnumerator Hide();
        void Destroy();
    }
}
