/*
 * Pushes one sorting order to the renderers, canvas and SortingGroupModifier components under this
 * object, letting each modifier derive its own order.
 */
using UnityEngine;


public class SortingGroup : MonoBehaviour
{
    public bool applyToRenderers = true;

    private int currentSortingOrder;
    private Renderer[] renderers;
    private SortingGroupModifier[] modifiers;
    private Canvas canvas;


    private void Awake()
    {
        if (applyToRenderers)
        {
            // The true argument includes inactive children, so objects enabled later are covered
            // too.
            renderers = GetComponentsInChildren<Renderer>(true);
        }

        modifiers = GetComponentsInChildren<SortingGroupModifier>(true);

        canvas = GetComponent<Canvas>();
    }

    public void ApplySortingOrder(int newValue)
    {
        currentSortingOrder = newValue;

        if (applyToRenderers)
        {
            foreach (var renderer in renderers)
            {
                renderer.sortingOrder = newValue;
            }
        }

        if (canvas != null)
        {
            canvas.sortingOrder = newValue;
        }

        // Modifiers run last, so on renderers both lists share, the modifier's order overwrites
        // the group's value.
        foreach (var modifier in modifiers)
        {
            modifier.ApplySortingOrder(newValue);
        }

    }
}
