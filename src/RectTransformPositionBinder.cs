/*
 * Publishes its own RectTransform once, through PositionReference, to a data source path. Start
 * builds the binding, registers it with the nearest data context, and then sets PositionReference.
 * The first LateUpdate pushes the value to the source, and init blocks any later pushes.
 */
using UnityEngine;
using Gravity.DataBinding;

public class RectTransformPositionBinder : MonoBehaviour
{
    public string sourcePath;

    Binding binding;
    private IDataContext dataContext;

    RectTransform positionReference;

    bool init;
    public RectTransform PositionReference
    {
        get { return positionReference; }
        set
        {
            positionReference = value;
        }
    }

    void Start()
    {
        CreateBinding();
        dataContext = BindingUtility.FindDataContext(this.transform);
        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext");
        }
        else
        {
            dataContext.AddBinding(binding);
        }

        // This runs after the binding exists, which is why the push to the source waits for
        // LateUpdate.
        PositionReference = GetComponent<RectTransform>();
    }

   

    void LateUpdate() {

        if (init)
            return;

        // By now Start has run, so the source receives the assigned RectTransform rather than
        // null.
        this.binding.UpdateSource();

        init = true;

    }
    void OnDestroy()
    {
        if (dataContext != null)
        {
            dataContext.RemoveBinding(binding);
        }
    }
    void CreateBinding()
    {
        //创建Binding
         binding  = new Binding(sourcePath, this, "PositionReference");
    }

}
