/*
 * After each enable, waits durration seconds in a coroutine and then deactivates every object in
 * objs, putting this object in the list first when the list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 自动关闭组件
/// </summary>
public class AutoDisableObj : MonoBehaviour
{
    /// <summary>
    /// 持续时间
    /// </summary>
    public float durration;
    /// <summary>
    /// 当obj数量为0时 自动添加自身
    /// </summary>
    public List<GameObject> objs;
	
    void OnEnable()
    {
        // This object stays in the list after the first enable, so later enables find the list
        // non-empty and do not add it again.
        if(objs.Count < 1)
        {
            objs.Add(this.gameObject);
        }
        StartCoroutine(Delay());
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(durration);
        foreach (var obj in objs)
        {
            obj.SetActive(false);
        }
    }

}
