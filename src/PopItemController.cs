/*
 * Opens the item info message box anchored to rootTransform through InstanceManager's
 * itemInfoViewModel when popButton is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopItemController : MonoBehaviour
{
    public Button popButton;
    public RectTransform rootTransform;

    void Start()
    {
        if(popButton != null)
        {
            popButton.onClick.AddListener(PopInfoMessageBox);
        }
    }

    private void Desctroy()
    {
        if(popButton != null)
        {
            popButton.onClick.RemoveListener(PopInfoMessageBox);
        }
    }

    void PopInfoMessageBox()
    {
        // Without rootTransform the click does nothing.
        if(rootTransform == null)
        {
            return;
        }

        Vector2 min = rootTransform.rect.min;
        Vector2 max = rootTransform.rect.max;

        if(rootTransform != null)
        {
            InstanceManager.Instance.itemInfoViewModel.PopItemInfoMessageBox(rootTransform);
        }
    }

}
