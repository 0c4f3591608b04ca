// Engine stand-in: Animator without clips. It keeps its parameters and, per layer, the state last played
// (Play, CrossFade). GetCurrentAnimatorStateInfo answers that state: its tagHash is the hash of the state's
// name (no controller data tells the tags), and its normalizedTime runs from the time played, a state
// lasting one second, advanced by the game time while the animator is active and enabled and by
// Update(deltaTime). Until a state is played, a layer is in the untagged state (tagHash 0).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private sealed class Layer
        {
            public string state = "";
            public float start, playedAt, updated;
        }

        private readonly Dictionary<int, Layer> m_Layers = new Dictionary<int, Layer>();
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public bool isInitialized { get { return isActiveAndEnabled; } }
        public int layerCount { get { return m_Layers.Count == 0 ? 1 : m_Layers.Keys.Max() + 1; } }
        public bool logWarnings { get; set; } = true;
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        // Without a time given, a state already playing goes on; otherwise it starts at normalizedTime.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!m_Layers.TryGetValue(Mathf.Max(layer, 0), out var l)) m_Layers[Mathf.Max(layer, 0)] = l = new Layer();
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (l.state == stateName) return;
                normalizedTime = 0f;
            }
            l.state = stateName;
            l.start = normalizedTime;
            l.updated = 0f;
            l.playedAt = Time.time;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_Layers.TryGetValue(layerIndex, out var l)) return new AnimatorStateInfo();
            float time = l.start + l.updated + (isActiveAndEnabled ? Time.time - l.playedAt : 0f);
            return new AnimatorStateInfo { m_TagHash = StringToHash(l.state), m_NormalizedTime = time };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        public void Update(float deltaTime)
        {
            foreach (var l in m_Layers.Values) l.updated += deltaTime;
        }

        public void SetTrigger(string name) { m_Parameters[name] = true; }
        public void ResetTrigger(string name) { m_Parameters[name] = false; }
        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }

        // Unity's hash: the CRC-32 of the name's bytes (0 for the empty name).
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_TagHash;
        internal float m_NormalizedTime;

        public int tagHash { get { return m_TagHash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get { return null; } }
    }

    public sealed class AnimationClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }
}
