/*
 * Turns a group's base sorting order into its own and writes it to its cached renderers and
 * canvas.
 */
using UnityEngine;


public class SortingGroupModifier : MonoBehaviour
{
    public enum ModifyType
    {
        Relative,
        Override,
    }

    public ModifyType modifyType;

    public int value;

    public bool applyToRenderers = true;

    private Renderer[] renderers;

    private Canvas canvas;

    void Awake()
    {
        if (applyToRenderers)
        {
            renderers = GetComponentsInChildren<Renderer>(true);
        }

        canvas = GetComponent<Canvas>();
    }

    /// <summary>
    /// Relative adds value to the base, while Override ignores the base: with base 10 and value 2
    /// the result is 12 or 2.
    /// </summary>
    public void ApplySortingOrder(int baseValue)
    {
        // Stays 0 only if modifyType holds a value outside the enum.
        int newValue = 0;

        switch (modifyType)
        {
            case ModifyType.Relative:
                newValue = baseValue + value;
                break;

            case ModifyType.Override:
                newValue = value;
                break;
        }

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
    }
}
