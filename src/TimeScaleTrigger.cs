/*
 * Turns on time scaling in the linked TimeScaleController when a collider with one of tagetTags
 * enters. This class never turns it off.
 */
using UnityEngine;

public class TimeScaleTrigger : MonoBehaviour
{
    public TimeScaleController timeScale;

    [TagAttribute]
    public string[] tagetTags;
    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, tagetTags))
        {
            return;
        }
        timeScale.EnableTimeScale(true);
    }
}
