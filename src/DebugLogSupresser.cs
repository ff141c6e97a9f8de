/*
 * On Awake, copies LogEnabled into Unity's logger, then destroys this component.
 */
using UnityEngine;

public class DebugLogSupresser : MonoBehaviour
{
    public static bool LogEnabled = false;

    void Awake()
    {
        Debug.unityLogger.logEnabled = LogEnabled;
        Destroy(this);
    }
}
