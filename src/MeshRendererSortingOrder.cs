/*
 * Editor-time helper that copies Layer and Order onto a MeshRenderer's sorting layer ID and
 * sorting order whenever the component is validated. If no renderer is assigned, it takes the one
 * on the same GameObject.
 */
using UnityEngine;

public class MeshRendererSortingOrder : MonoBehaviour
{
    public MeshRenderer renderer;
    public int Layer;
    public int Order;

    public void OnValidate()
    {
        if (renderer == null)
        {
            renderer = GetComponent<MeshRenderer>();
        }

        if (renderer == null)
        {
            return;
        }
        renderer.sortingLayerID = Layer;
        renderer.sortingOrder = Order;
    }
}
