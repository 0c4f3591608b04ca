// Engine stand-in: Animator without clips. It keeps its parameters and, per layer, the state last played
// (Play, CrossFade). GetCurrentAnimatorStateInfo answers that state: its tagHash is the hash of the state's
// name (no controller data tells the tags), and its normalizedTime runs from the time played, a state
// lasting one second, advanced by the game time while the animator is active and enabled and by
// Update(deltaTime). Until a state is played, a layer is in the untagged state (tagHash 0). A controller
// that the host gives transitions moves layer 0 along them, as Unity's animator controller does.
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
            if (layerIndex == 0) Transit();
            if (!m_Layers.TryGetValue(layerIndex, out var l)) return new AnimatorStateInfo();
            return new AnimatorStateInfo { m_TagHash = StringToHash(l.state), m_NormalizedTime = StateTime(l) };
        }

        private float StateTime(Layer l)
        {
            return l.start + l.updated + (isActiveAndEnabled ? Time.time - l.playedAt : 0f);
        }

        // Layer 0 leaves its state where the controller has a transition: on a trigger set, which that
        // uses up, or once the state has played through.
        private void Transit()
        {
            if (m_Controller == null) return;
            while (true)
            {
                m_Layers.TryGetValue(0, out var l);
                string state = l == null ? "" : l.state;
                string trigger = m_Parameters.Keys.FirstOrDefault(
                    name => m_Parameters[name] is true && m_Controller.transitions.ContainsKey((state, name)));
                if (trigger != null) m_Parameters[trigger] = false;
                else if (l != null && StateTime(l) >= 1f && m_Controller.transitions.ContainsKey((state, ""))) trigger = "";
                else return;
                Play(m_Controller.transitions[(state, trigger)], 0, 0f);
            }
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        public void Update(float deltaTime)
        {
            foreach (var l in m_Layers.Values) l.updated += deltaTime;
        }

        public void SetTrigger(string name) { m_Parameters[name] = true; Transit(); }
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

    // An animator controller asset's transitions, which the host gives: from a state ("" before any is
    // played) on a trigger to another state, or on the trigger "" once the state has played through.
    public class RuntimeAnimatorController : Object
    {
        public readonly Dictionary<(string state, string trigger), string> transitions =
            new Dictionary<(string state, string trigger), string>();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }
}
