using UnityEngine;

public class NativeBridge : MonoBehaviour { 

    public static void Trace(string log) {
#if UNITY_EDITOR
        Debug.Log(log);
#endif
    }

    public void ReceiveTest(string message) {
        Trace("type: NativeBridge.ReceiveTest." + "message: " + message);
    }

    /// <summary>
    /// Called from native
    /// </summary>
    /// <param name="message"></param>
    public void Receive(string message) {
        Trace("type: NativeBridge.Receive." + "message: " + message);
    }

	public static void CheckNotifications() {

	}
}
