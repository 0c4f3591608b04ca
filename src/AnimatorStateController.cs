/*
 * Tracks which tagged animator state each registered layer is in, so callers can ask whether a tag
 * is active, just entered, just exited, or past a normalized time. BindTagLayer maps a tag hash to
 * a layer and starts tracking that layer. Each Update then shifts every tracked layer's current
 * tag into its previous slot and reads the new tag and normalizedTime. The queries compare those
 * two snapshots, so an enter or exit result holds only until the next Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatorStateController : MonoBehaviour {

	Animator animator;
	Dictionary<int, LayerData> layerDataDictionary;
    Dictionary<int, int> tagToLayerDictionary;
    void Awake()
    {
        // Awake must run before BindTagLayer, which reads this Animator. The Animator may sit on a
        // child object.
        animator = this.GetComponentInChildren<Animator>();
        layerDataDictionary = new Dictionary<int, LayerData>();
        tagToLayerDictionary = new Dictionary<int, int>();
    }

    void Update()
    {
        foreach (KeyValuePair<int, LayerData> pair in layerDataDictionary)
        {
            LayerData data = pair.Value;
            // Saving the old tag before reading the new one gives IsEnter and IsExit the one-frame
            // difference they compare.
            data.previousStateTagHash = data.stateTagHash;
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(data.layer);
            data.stateTagHash = info.tagHash;
            data.stateTime = info.normalizedTime;
        }
    }

    /// <summary>
    /// A tag that is already bound keeps its first layer. A newly tracked layer starts with
    /// previous equal to current, so binding never reports an enter or exit at once.
    /// </summary>
    public void BindTagLayer(int tagHash, int layer)
    {
        if (tagToLayerDictionary.ContainsKey(tagHash))
        {
            return;
        }
        tagToLayerDictionary.Add(tagHash, layer);
        if (!layerDataDictionary.ContainsKey(layer))
        {
            LayerData layerData = new LayerData();
            layerData.layer = layer;
            layerData.stateTagHash = animator.GetCurrentAnimatorStateInfo(layer).tagHash;
            layerData.previousStateTagHash = layerData.stateTagHash;
            layerDataDictionary.Add(layer, layerData);
        }
    }

    private LayerData GetLayerData(int tagHash)
    {
        int layer;
        if (!tagToLayerDictionary.TryGetValue(tagHash, out layer))
        {
            // For an unbound tag this logs a warning, and every query then returns false.
            Debug.LogWarning("Unknown tag hash " + tagHash, this.gameObject);
            return null;
        }
        LayerData layerData;
        if (!layerDataDictionary.TryGetValue(layer, out layerData))
        {
            Debug.LogWarning("Invalid layer " + layer, this.gameObject);
            return null;
        }
        return layerData;
    }

    public bool IsIn(int tagHash)
    {
        LayerData layerData = GetLayerData(tagHash);
        if (layerData == null)
        {
            return false;
        }
        if (layerData.stateTagHash == tagHash)
        {
            return true;
        }
        return false;
    }

	public bool IsEnter(int tagHash)
    {
        LayerData layerData = GetLayerData(tagHash);
        if (layerData == null)
        {
            return false;
        }
        if (layerData.stateTagHash == tagHash && layerData.previousStateTagHash != tagHash)
        {
            return true;
        }
        return false;
    }

    public bool IsExit(int tagHash)
    {
        LayerData layerData = GetLayerData(tagHash);
        if (layerData == null)
        {
            return false;
        }
        if (layerData.stateTagHash != tagHash && layerData.previousStateTagHash == tagHash)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// time is in normalizedTime units, where 1 is one full pass. For example, 0.5 turns true
    /// halfway through and stays true on later loops.
    /// </summary>
    public bool CheckAnimatorStateTime(int tagHash, float time)
    {
        LayerData layerData = GetLayerData(tagHash);
        if (layerData == null)
        {
            return false;
        }
        if (layerData.stateTagHash == tagHash && layerData.stateTime >= time)
        {
            return true;
        }
        return false;
    }

    public class LayerData
    {
        public int layer;
        public int stateTagHash;
        public int previousStateTagHash;
        public float stateTime;
    }
}
