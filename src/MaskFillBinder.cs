/*
 * Resizes its RectTransform along one axis in proportion to a bound fill amount, so it can act as
 * a mask. Start records the authored sizeDelta as the full size, applies the initial fill, and
 * then binds FillAmount to fillAmountSourcePath through the nearest data context.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Gravity.DataBinding;

[Binder]
public class MaskFillBinder : MonoBehaviour
{
    public bool revert = false;
    public bool isHorizontal;
    public string fillAmountSourcePath;
    RectTransform rectTransform;
    private List<IBinding> bindingList;
    private IDataContext dataContext;
    private float fillAmount;

    float width;
    float height;

    bool dirty;

    /// <summary>
    /// The lerp starts at 1, not 0, so zero fill leaves a one-unit strip. Example: width 200 and
    /// fill 0.25 give 1 + 199 × 0.25 = 50.75; with revert on, the factor becomes 0.75 and the width
    /// 150.25.
    /// </summary>
    public float FillAmount
    {
        get { return this.fillAmount; }
        set
        {
            this.fillAmount = value;

            Vector2 size = Vector2.zero;
            if (isHorizontal)
            {
                size.x = Mathf.Lerp(1, width, revert ? 1 - fillAmount : fillAmount);
                size.y = height;
            }
            else
            {
                size.x = width;
                size.y = Mathf.Lerp(1, height, revert ? 1 - fillAmount : fillAmount);
            }

            this.rectTransform.sizeDelta = size;
        }
    }

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        // The full size must be captured before InitFill overwrites sizeDelta.
        width = rectTransform.sizeDelta.x;
        height = rectTransform.sizeDelta.y;
        InitFill();

        CreatBinding();
        dataContext = BindingUtility.FindDataContext(this.transform);
        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext");
        }
        else
        {
            dataContext.AddBinding(bindingList);
        }

        dirty = true;
    }

    void OnDestroy()
    {
        if (dataContext != null)
        {
            dataContext.RemoveBinding(bindingList);
        }
    }

    //初始化mask
    void InitFill()
    {
        Vector2 size = Vector2.zero;
        if (isHorizontal)
        {
             size.x = Mathf.Lerp(0,width, revert ? 1 - fillAmount : fillAmount);
            size.y = height;
        }
        else
        {
             size.x = width;
            size.y = Mathf.Lerp(0, height, revert ? 1 - fillAmount : fillAmount);
        }

        this.rectTransform.sizeDelta = size;
    }

    void CreatBinding()
    {
        bindingList = new List<IBinding>();
        //创建Binding
        Binding binding = new Binding(this.fillAmountSourcePath, this, "FillAmount");
        bindingList.Add(binding);
    }
}
