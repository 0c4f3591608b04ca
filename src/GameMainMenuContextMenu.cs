/*
 * Adds an editor context-menu command that logs how many active Transforms lie under this object,
 * itself included.
 */
using System;
using System.Linq;
using UnityEngine;

public class GameMainMenuContextMenu : MonoBehaviour
{
    [ContextMenu("Count object")]
    public void CountObject()
    {
        Transform[] childrenList = this.GetComponentsInChildren<Transform>();
        Debug.LogFormat("{0} child count: {1}", this.gameObject.name, childrenList.Count());
    }
}
