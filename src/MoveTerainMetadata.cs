/*
 * Inspector data holding start and end positions and a gizmo marker radius.
 */
using UnityEngine;

public class MoveTerainMetadata : MonoBehaviour
{
    public Vector3 startPosition;
    public Vector3 endPosition;

    public float gizmosRadius = 0.5f;
}
