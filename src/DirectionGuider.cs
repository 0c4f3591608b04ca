/*
 * Points an on-screen marker toward targets that are outside the camera view. StartSearch starts a
 * countdown of delayTime seconds, and when it ends Update begins searching. SetDirectionTarget
 * queues targets, which are handled one at a time. Each frame the current target's renderer bounds
 * are tested against the camera frustum. If the target is outside the view, the marker goes where
 * the line from the target to the source crosses a plane in front of the camera. If it is visible,
 * the target is dropped and the marker hidden. EndSearch stops the search at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectionGuider : MonoBehaviour
{
    public RectTransform rectTransform;
    public Camera cameraInstance;
    public float height = 10f;
    public float distanceOffset = 1f;
    public float delayTime = 2f;

    public Transform mTarget;
    public Transform source;
    bool enableTargetSearch;

    bool prepare;
    float timer;

    Queue<Transform> targetQueue;

    static DirectionGuider instance;
    public static DirectionGuider Instance
    {
        get
        {
            if (!instance)
                instance = FindObjectOfType<DirectionGuider>();

            return instance;
        }
    }

    void OnDisable()
    {
        instance = null;
    }

    public void StartSearch()
    {
        prepare = true;
        timer = delayTime;
    }

    public void EndSearch()
    {
        enableTargetSearch = false;

        if (rectTransform)
            rectTransform.gameObject.SetActive(false);
    }

    void Awake()
    {
        var go = GameObject.FindGameObjectWithTag("MainCamera");
        cameraInstance = go.GetComponent<Camera>();
        // If there is no PlayerController, source keeps the value set in the inspector.
        source = PlayerController.Instance ? PlayerController.Instance.transform : source;

        if (rectTransform)
            rectTransform.gameObject.SetActive(false);

        targetQueue = new Queue<Transform>();
    }

    public void SetDirectionTarget(Transform target)
    {
        targetQueue.Enqueue(target);
    }

    void Update()
    {
        // The countdown runs only while no search is active. When the timer goes below zero,
        // searching turns on in that same frame.
        if(prepare && !enableTargetSearch)
        {
            timer -= Time.deltaTime;

            if (timer < 0f)
            {
                prepare = false;
                enableTargetSearch = true;
            }
        }

        if (!enableTargetSearch)
            return;

        if (cameraInstance == null || rectTransform == null)
            return;

        // A new target is taken from the queue only after the current one has been cleared by
        // becoming visible.
        if (mTarget == null && targetQueue.Count > 0)
            mTarget = targetQueue.Dequeue();
        else if (mTarget == null)
            return;

        var planes = GeometryUtility.CalculateFrustumPlanes(cameraInstance);
        // The search includes inactive children, so the first Renderer found under the target sets
        // the bounds used for the visibility test.
        var renderer = mTarget.GetComponentInChildren<Renderer>(true);
        var targetBounds = renderer.bounds;

        // Once the target is inside the view, it is released and the next queued target is taken
        // on the following frame.
        if(GeometryUtility.TestPlanesAABB(planes, targetBounds))
        {
            mTarget = null;
            rectTransform.gameObject.SetActive(false);
            return;
        }

        if(!rectTransform.gameObject.activeInHierarchy)
            rectTransform.gameObject.SetActive(true);

        // 平面の法線と原点
        Ray ray = new Ray(mTarget.transform.position, (source.position - mTarget.transform.position));

        float distance;
        var position = Vector3.zero;

        // The plane faces along the camera's forward axis and passes distanceOffset units in front
        // of the camera. If Raycast fails, for example when the ray runs parallel to the plane,
        // the marker stays where it last was.
        if(new Plane(cameraInstance.transform.forward, cameraInstance.transform.TransformPoint(new Vector3(0, 0, distanceOffset))).Raycast(ray, out distance))
        {
            position = ray.GetPoint(distance);
            var anchoredPosition = cameraInstance.WorldToScreenPoint(position);
            // Only the screen x follows the target. The y is fixed at height pixels, so the marker
            // slides along a horizontal line.
            anchoredPosition.y = height;
            anchoredPosition.z = 0f;
            rectTransform.position = anchoredPosition;
        }
    }
}
