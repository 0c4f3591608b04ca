/*
 * Serializable inspector data describing an environment section (its type, start point and
 * move-line level), plus a trigger callback that returns early for any collider not tagged Player.
 */
using UnityEngine;

public class EnviromentSensor : MonoBehaviour
{
    [System.Serializable]
    public class EnviromentDescription
    {
        public EnviromentType type;
        public Transform startPoint;
        public int moveLineLevel;

        /// <summary>
        /// Defaults for a new entry: Normal type and level 0, with startPoint left unassigned.
        /// </summary>
        public EnviromentDescription()
        {
            type = EnviromentType.Normal;
            moveLineLevel = 0;
        }
    }

    public TriggerType triggerType;
    public EnviromentDescription description;
    private void OnTriggerEnter(Collider other)
    {
        if( ! other.CompareTag("Player") )
            return;
    }
}
