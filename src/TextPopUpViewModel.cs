/*
 * Shows a text pop-up: TextPopUp raises PopUpEvent with true and then sets TextContent for the
 * view to display. The object registers as a binding source in Start and unregisters in OnDestroy.
 */
using UnityEngine;
using Gravity.DataBinding;

public class TextPopUpViewModel : Gravity.DataBinding.BindableMonoBehaviour
{
    #region PRIVATE MEMBERS
    private const string BindName = "TextPopUpViewModel";

    private string textContent;
    private BoolUnityEvent popUpEvent = new BoolUnityEvent();
    #endregion

    #region CONSTRUCT AND DESTRUCT
    public TextPopUpViewModel()
    {

    }
    #endregion

    #region PROPERTY

    public BoolUnityEvent PopUpEvent
    {
        get { return popUpEvent; }
        set { SetProperty(ref popUpEvent, value, "PopUpEvent"); }
    }

    public string TextContent
    {
        get { return textContent; }
        set { SetProperty(ref textContent, value, "TextContent"); }
    }

    #endregion

    #region UNITY FUNCTION
    void Start()
    {
        BindingManager bindMgr = BindingManager.Instance;
        if (bindMgr != null)
        {
            bindMgr.AddSource(this, BindName);
        }
    }

    void OnDestroy()
    {
        BindingManager bindMgr = BindingManager.Instance;
        if (bindMgr != null)
        {
            bindMgr.RemoveSource(this);
        }
    }
    #endregion

    #region LOGIC FUNCTION
    public void TextPopUp(string text)
    {
        // The event fires before the text changes, so a listener reading TextContent during the
        // event still sees the previous text.
        popUpEvent.Invoke(true);
        TextContent = text;
    }
    #endregion
}
