/*
 * Applies a serialized sorting layer name and order to every Renderer on this GameObject. Each
 * property setter pushes its value to all those renderers. Awake and OnValidate pass the
 * serialized fields back through the setters, so the renderers match after load and after each
 * inspector edit, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class SortingLayer : MonoBehaviour
{
    public string LayerName
    {
        get
        {
            return layerName;
        }

        set
        {
            layerName = value;
            var renderers = GetComponents<Renderer>();
            foreach (var r in renderers)
            {
                r.sortingLayerName = layerName;
            }
        }
    }

    public int OrderInLayer
    {
        get
        {
            return orderInLayer;
        }

        set
        {
            orderInLayer = value;
            var renderers = GetComponents<Renderer>();
            foreach (var r in renderers)
            {
                r.sortingOrder = orderInLayer;
            }
        }
    }

    [SerializeField]
    private int orderInLayer;

    [SerializeField, SortingLayerAttribute]
    private string layerName = "Default";

    private Renderer _renderer;

    void Awake()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    private void OnValidate()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }
}

/// <summary>
/// Carries no data and only tags the layerName field as a PropertyAttribute.
/// </summary>
class SortingLayerAttribute : PropertyAttribute
{
}
