/*
 * Moves a marker between two local positions, and optionally sets an image fill, according to a
 * bound ratio. Start binds Ratio to sourcePath through the nearest data context, and OnDestroy
 * removes the binding.
 */
using UnityEngine;
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine.UI;

public class MiniMapMoveItem : MonoBehaviour
{   
    public string sourcePath;
    public Transform moveItem;

    public Image fillImage;

    public Transform startPoint;
    public Transform endPoint;

    float ratio;

    private List<IBinding> bindingList;
    private IDataContext dataContext;

    public float Ratio
    {
        get { return ratio; }
        set
        {
            // Repeated values are ignored, so the transform is only touched on real changes.
            if (ratio == value)
                return;

            ratio = value;

            // Vector3.Lerp clamps the ratio to 0..1. The y value is rounded to whole units: for
            // example, start y 0, end y 10 and ratio 0.33 give 3.3, which becomes 3.
            var position = Vector3.Lerp(this.startPoint.localPosition, this.endPoint.localPosition, this.ratio);
            position.y = Mathf.Round(position.y);


            this.moveItem.localPosition = position;

            if(this.fillImage)
            {
                fillImage.fillAmount = this.ratio;
            }
        }
    }


    void Start () {

        CreateBinding();
        dataContext = BindingUtility.FindDataContext(this.transform);
        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext");
        }
        else
        {
            dataContext.AddBinding(bindingList);
        }

        
    }

    void OnDestroy()
    {
        if (dataContext != null)
        {
            dataContext.RemoveBinding(bindingList);
        }
    }
    void CreateBinding()
    {
        bindingList = new List<IBinding>();
        //创建Binding
        Binding binding = new Binding(this.sourcePath, this, "Ratio");
        bindingList.Add(binding);
    }
}
