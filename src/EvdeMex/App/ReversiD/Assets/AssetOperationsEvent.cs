/*
 * Unity event type that passes a list of asset operations to listeners.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Assets
{
    public class AssetOperationsEvent : UnityEvent<List<AssetAsyncOperation>> { }
}
