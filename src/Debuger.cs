/*
 * Debug helper with two separate jobs. It keeps a rolling log of recent application focus and
 * pause changes and shows it in a UI text. It also loads a prefab from Resources by chunkName,
 * stacks instances of it and destroys them. Two context-menu commands strip components under this
 * object or from the prefab. Create needs LoadAssets or an assigned prefab first.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Debuger : MonoBehaviour
{
    /// <summary>
    /// Queue cap: when 15 entries are held, the oldest is dropped before the new one is added, so
    /// the count stays at 15.
    /// </summary>
    private const int maxLine = 15;
    private Queue<string> infoQueue = new Queue<string>();
    public UnityEngine.UI.Text text;

    public string chunkName;
    public GameObject prefab;
    private List<GameObject> instancesList = new List<GameObject>();

    private float deltaTime = 0.0f;
    private float smoothDeltaTime = 0.0f;

    void OnEnable()
    {
        Debug.Log("Enable");
        if (text == null)
        {
            return;
        }

        text.text = string.Format("{0:'p0}", 1.23f);
    }

    void OnDisable()
    {
        Debug.Log("Disable");
    }

    private void OnApplicationFocus(bool isFocus)
    {
        if (text == null)
        {
            return;
        }

        if (infoQueue.Count >= maxLine)
        {
            infoQueue.Dequeue();
        }

        var info = string.Format("On Application Focus {0}", isFocus);
        infoQueue.Enqueue(info);

        DebugInfo();
    }

    private void OnApplicationPause(bool isPause)
    {
        if (text == null)
        {
            return;
        }

        if (infoQueue.Count >= maxLine)
        {
            infoQueue.Dequeue();
        }

        var info = string.Format("On Application Pause {0}", isPause);
        infoQueue.Enqueue(info);

        DebugInfo();
    }

    void DebugInfo()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var item in infoQueue)
        {
            sb.AppendLine(item);
        }

        text.text = sb.ToString();
    }

    public void LoadAssets()
    {
        prefab = Resources.Load<GameObject>(chunkName);
    }

    public void UnLoadAssets()
    {
        prefab = null;
        // The field is cleared first to drop this reference, so the prefab can be unloaded as
        // unused.
        Resources.UnloadUnusedAssets();
    }

    public void Create()
    {
        GameObject instance = GameObject.Instantiate(prefab);
        instancesList.Add(instance);
        // The nth instance sits at y and z equal to n-1, so the first is at the origin and the
        // third at (0, 2, 2).
        instance.transform.position = new Vector3(0, instancesList.Count - 1, instancesList.Count - 1);
    }

    public void Destroy()
    {
        foreach (var gameObject in instancesList)
        {
            GameObject.Destroy(gameObject);
        }

        // Cleared after destroying so the next Create starts stacking from the origin again.
        instancesList.Clear();
    }

    [ContextMenu("Remove EvolvePrefab")]
    void RemoveEvolvePrefab()
    {
        var scripts = GetComponentsInChildren<PrefabEvolution.PEPrefabScript>(true);
        foreach (var script in scripts)
        {
            DestroyImmediate(script);
        }

        scripts = null;
    }

    [ContextMenu("Remove Script")]
    void RemoveScript()
    {
        var compoents = prefab.GetComponentsInChildren<UnityEngine.Component>(true);
        foreach (var item in compoents)
        {
            // Colliders and Transforms are kept, leaving only the hierarchy and its collision
            // shapes.
            if (item is Collider)
            {
                continue;
            }

            if (item is Transform)
            {
                continue;
            }

            DestroyImmediate(item);
        }
    }
}
