/*
 * Wipes the trails of every active TrailRenderer on this object and its children each time it is
 * enabled.
 */
using UnityEngine;

public class TrailClear : MonoBehaviour
{
    private void OnEnable()
    {
        var arr = GetComponentsInChildren<TrailRenderer>();

        foreach (var item in arr)
        {
            item.Clear();
        }
    }
}
