// ScreenStates: the screens' way to the state events of the scene's screen manager, and the dialogs that tell
// why the server would not start a level or open a chest.
using System;
using Gravity.DravoRo;

public static class ScreenStates
{
    // Screens register in Start and unregister in OnDestroy; while a scene unloads its screen manager may
    // already be gone, and there is nothing left to unregister from.

    public static void RegisterStateEvent(string state, Action onEnter, Action onExit = null)
    {
        if (ScreenManagerEx.Instance != null)
        {
            ScreenManagerEx.Instance.RegisterStateEvent(state, onEnter, onExit);
        }
    }

    public static void UnregisterStateEvent(string state, Action onEnter, Action onExit = null)
    {
        if (ScreenManagerEx.Instance != null)
        {
            ScreenManagerEx.Instance.UnregisterStateEvent(state, onEnter, onExit);
        }
    }

    /// <summary>
    /// onRestore runs after the enter events when the state is put back from a saved stack.
    /// </summary>
    public static void RegisterMementoStateEvent(string state, Action onRestore)
    {
        if (ScreenManagerEx.Instance != null)
        {
            ScreenManagerEx.Instance.RegisterMementoStateEvent(state, onRestore);
        }
    }

    public static void UnregisterMementoStateEvent(string state, Action onRestore)
    {
        if (ScreenManagerEx.Instance != null)
        {
            ScreenManagerEx.Instance.UnregisterMementoStateEvent(state, onRestore);
        }
    }

    public static void PopLevelResultMessagebox(LevelResult result)
    {
        PopResultMessagebox("LevelResult_" + result);
    }

    public static void PopGachaboxResultMessagebox(GachaboxResult result)
    {
        PopResultMessagebox("GachaboxResult_" + result);
    }

    /// <summary>
    /// The hint text keyed by the result's type and name, e.g. "LevelResult_NotEnoughHeart".
    /// </summary>
    private static void PopResultMessagebox(string hintKey)
    {
        MessageBoxManager.Instance.Open("GeneralTextMessagebox", new MessageBoxManager.MessageBoxArgs
        {
            titleText = GameDataSet.GetHintText("Messagebox_Tip_TitleText"),
            messageText = GameDataSet.GetHintText(hintKey),
            yesText = GameDataSet.GetHintText("Btn_Text_Confirm"),
        });
    }
}
