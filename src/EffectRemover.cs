/*
 * Calls DeadRemove on the item effect manager when a collider passing the tag filter enters.
 */
using UnityEngine;

public class EffectRemover : MonoBehaviour
{
    [Tag]
    public string[] targetTags;

    private void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, targetTags))
        {
            return;
        }

        ItemEffectManager.Instance.DeadRemove();
    }
}
