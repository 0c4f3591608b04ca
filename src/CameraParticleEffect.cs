/*
 * Plays a particle system when the camera effect begins and stops it when the effect object is
 * disabled.
 */
using UnityEngine;

public class CameraParticleEffect : BaseCameraEffect
{

    public ParticleSystem particle;

    protected override void EffectOnEnable()
    {
        this.particle.Play();
       
    }

    protected override void EffectOnDisable()
    {
        this.particle.Stop();
    }

}
