// Engine stand-in: particle systems and audio keep their state and show or play nothing. As in Unity,
// Play and Stop reach the particle systems under this one too, and Simulate leaves them paused.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play() { SetPlaying(true, true); }
        public void Stop() { SetPlaying(false, true); }
        public void Clear() { }
        public void Simulate(float t, bool withChildren, bool restart) { SetPlaying(false, withChildren); }

        private void SetPlaying(bool playing, bool withChildren)
        {
            if (!withChildren) m_Playing = playing;
            else foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = playing;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private bool m_Mute;

        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
    }

    public sealed class AudioClip : Object
    {
    }
}
