// Gameplay.ParticleSystemPlayHelper: the ParticleSystemPlayHelper the gameplay code reaches through the
// Gameplay namespace.
using UnityEngine;

namespace Gameplay
{
    public static class ParticleSystemPlayHelper
    {
        public static void PlayFx(ParticleSystem ps, bool play = true)
        {
            global::ParticleSystemPlayHelper.PlayFx(ps, play);
        }
    }
}
