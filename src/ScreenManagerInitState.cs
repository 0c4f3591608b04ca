/*
 * Restores a saved screen-state stack on the first frame, reopening the top screen and any saved
 * message box.
 */
using UnityEngine;
using System.Linq;

public class ScreenManagerInitState : MonoBehaviour
{
    private bool IsInit = false;

	// Update is called once per frame
	void Update ()
	{
	    if (IsInit == true)
	    {
	        return;
	    }

        // Set before the checks so the restore is attempted only once, even when nothing is saved.
        IsInit = true;

	    var manager = ScreenManagerEx.Instance;

        var state = GameDataManager.GetInstance().StateMementtoSave;

	    if (state == null || state.stateList.Count == 0)
	    {
	        return;
	    }

        manager.SetStateStackMemento(state);

	    manager.RestoreMementoState(state.stateList.Last());
        
        if (string.IsNullOrEmpty(state.messageBox) == false)
        {
            MessageBoxManager.Instance.Open(state.messageBox, new MessageBoxManager.MessageBoxArgs());
        }
	}

}
