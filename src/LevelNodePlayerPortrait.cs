/*
 * Keeps a portrait object pinned to this node. While enabled, followTransform is reparented under
 * this transform, moved onto it and shown; on disable it is hidden again. Start looks up the
 * nearest ScrollRect on this object or its ancestors, and each scroll change then snaps the
 * portrait back onto the node until destroy removes that listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelNodePlayerPortrait : MonoBehaviour
{
    public Transform followTransform;
    public float offsetPosY;

    private ScrollRect rootScrollRect;
    private float posY;
    private bool isActive;

    private void OnEnable()
    {
        if (followTransform != null)
        {
            isActive = true;
            followTransform.SetParent(transform);
            followTransform.transform.position = transform.position;
            followTransform.gameObject.SetActive(isActive);
        }
    }

    private void Start()
    {
        rootScrollRect = FindScrollRect(this.transform);
        InitPosition();
        if (rootScrollRect != null)
        {
            // Every scroll value change reparents and repositions the portrait; the scroll delta
            // itself is ignored.
            rootScrollRect.onValueChanged.AddListener(UpdatePosition);
        }
    }

    private void OnDisable()
    {
        if (followTransform != null)
        {
            isActive = false;
            followTransform.gameObject.SetActive(isActive);
        }
    }

    private void OnDestroy()
    {
        if (rootScrollRect != null)
        {
            rootScrollRect.onValueChanged.RemoveListener(UpdatePosition);
        }
        rootScrollRect = null;
    }

    private void InitPosition()
    {   
        if (transform != null)
        {
            posY = transform.position.y;
            followTransform.transform.SetParent(transform);
            followTransform.transform.position = transform.position;
        }
        else
        {
            followTransform.transform.SetParent(transform);
        }
    }

    private void UpdatePosition(Vector2 delta)
    {
        InitPosition();
    }

    /// <summary>
    /// Walks up from current through its parents, checking current itself first, and returns the
    /// first ScrollRect found, or null once it passes the root.
    /// </summary>
    public ScrollRect FindScrollRect(Transform current)
    {
        ScrollRect result = null;
        while (current != null)
        {
            result = current.GetComponent<ScrollRect>();
            if (result != null)
            {
                break;
            }
            current = current.parent;
        }
        return result;
    }
}
