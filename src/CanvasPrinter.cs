using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prints a level map: on Start one copy of the template per node of its CanvasData, placed at the
/// node's position under this object, each announced through ObjectCreated; when the printer goes, each
/// copy is announced through ObjectDestroyed.
/// </summary>
public class CanvasPrinter : MonoBehaviour
{
    public delegate void ObjectDelegate(ObjectEventArgs args);

    public class ObjectEventArgs
    {
        public CanvasData.Node node;
        public GameObject instance;
    }

    public CanvasData data;
    public GameObject template;

    public event ObjectDelegate ObjectCreated;
    public event ObjectDelegate ObjectDestroyed;

    private List<ObjectEventArgs> printed = new List<ObjectEventArgs>();

    void Start()
    {
        foreach (var node in data.nodeList)
        {
            var instance = Instantiate(template);
            instance.transform.SetParent(transform, false);
            var rect = instance.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.anchoredPosition = node.anchoredPosition;
            }
            var args = new ObjectEventArgs { node = node, instance = instance };
            printed.Add(args);
            if (ObjectCreated != null)
            {
                ObjectCreated(args);
            }
        }
    }

    void OnDestroy()
    {
        foreach (var args in printed)
        {
            if (ObjectDestroyed != null)
            {
                ObjectDestroyed(args);
            }
        }
        printed.Clear();
    }
}
