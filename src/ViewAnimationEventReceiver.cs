/*
 * Plays particle effects positioned over UI elements when a named event arrives. PlayFx finds each
 * config with that event name and projects its RectTransform anchor through the UI camera to
 * screen space. It then maps that point into world space through the trail camera and starts the
 * particle system there.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ViewAnimationEventReceiver : MonoBehaviour
{
    public ViewAnimationEventReceiver.ParticleSystemEventConfig[] fxConfig;

    private void PlayFx(string eventName)
    {
        for (int index = 0; index < this.fxConfig.Length; ++index)
        {
            ViewAnimationEventReceiver.ParticleSystemEventConfig systemEventConfig = this.fxConfig[index];
            if (systemEventConfig.eventName == eventName)
            {
                Camera trailCamera = GameElementSplineMove.Instance.trailCamera;
                Vector3 position = GameGUIInstance.Instance.uiCamera.WorldToScreenPoint(((Component)systemEventConfig.fxAnchor).transform.position);
                position.z = 0.0f;
                // Screen z is zeroed before the conversion, and world z is then set 10 units
                // beyond the trail camera's own z. Every matching entry plays, not only the first.
                Vector3 worldPoint = trailCamera.ScreenToWorldPoint(position);
                worldPoint.z = ((Component)trailCamera).transform.position.z + 10f;
                Transform transform = ((Component)systemEventConfig.fx).transform;
                transform.position = worldPoint;
                ((Component)systemEventConfig.fx).gameObject.SetActive(true);
                systemEventConfig.fx.Play();
            }
        }
    }

    [Serializable]
    public class ParticleSystemEventConfig
    {
        public string eventName;
        public ParticleSystem fx;
        public RectTransform fxAnchor;
    }
}
