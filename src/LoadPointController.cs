/*
 * Shows a progress indicator made of child points: a bound float source sets FillAmount, which
 * switches on the first points in proportion to it. Start collects the children and hides them,
 * then registers the binding with the DataContext found from this transform. OnDestroy unregisters
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using Gravity.DataBinding;

public class LoadPointController : MonoBehaviour
{
    [Gravity.DataBinding.SourcePath]
    public string fillAmountSourcePath;
    public int pointCount;

    private List<Transform> pointObjs;
    private List<IBinding> bindingList;
    private IDataContext dataContext;
    private float fillAmount;

    public float FillAmount
    {
        get
        {
            return fillAmount;
        }
        set
        {
            fillAmount = value;

            // Index 0 of pointObjs is this object's own transform, so the points sit at indices 1
            // to pointCount. Example: fillAmount 0.5 with 4 points gives 2, so indices 1 and 2 are
            // switched on; a result of 0 is raised to 1 so the first point shows even at zero
            // fill. The setter only switches points on, never off.
            int realNumber = (int)(fillAmount * pointCount);
            if (realNumber == 0)
            {
                realNumber = 1;
            }
            for (int i = 1; i <= pointCount; i++)
            {
                pointObjs[i].gameObject.SetActive(true);
                if (realNumber == i)
                {
                    break;
                }
            }
        }
    }

    private void Start()
    {
        InitPointObjs();
        CreatBinding();

        dataContext = Gravity.DataBinding.BindingUtility.FindDataContext(transform);

        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext");
            return;
        }

        dataContext.AddBinding(bindingList);
    }

    private void OnDestroy()
    {
        if (dataContext != null)
        {
            dataContext.RemoveBinding(bindingList);
        }
    }

    private void CreatBinding()
    {
        bindingList = new List<IBinding>();
        Gravity.DataBinding.Binding fillAmountBinding = new Gravity.DataBinding.Binding(fillAmountSourcePath, this, "FillAmount");
        bindingList.Add(fillAmountBinding);
    }

    private void InitPointObjs()
    {
        pointObjs = new List<Transform>();
        Transform[] currentTrans = this.GetComponentsInChildren<Transform>();
        pointObjs.AddRange(currentTrans);

        for (int i = 0; i < pointObjs.Count; i++)
        {
            pointObjs[i].gameObject.SetActive(false);
        }

        pointObjs[0].gameObject.SetActive(true);
    }

}
