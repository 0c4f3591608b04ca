using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The layout of one level map that the level-map tool exports: its height and its nodes, each with
/// its place on the map and the metadata JSON its NodeMetadata wrote.
/// </summary>
public class CanvasData : ScriptableObject
{
    public float height;
    public List<Node> nodeList;

    [Serializable]
    public class Node
    {
        public int index;
        public string metadata;
        public Vector2 anchoredPosition;
    }
}
