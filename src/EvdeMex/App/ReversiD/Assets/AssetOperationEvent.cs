/*
 * Unity event type that passes one asset operation to its listeners.
 */
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Assets
{
    public class AssetOperationEvent : UnityEvent<AssetAsyncOperation> { }
}
