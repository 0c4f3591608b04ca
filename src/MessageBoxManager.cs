// MessageBoxManager: the scene's named dialogs. Opens and closes them by name, keeps the ones asked for while
// another is open until none is (higher priority first), and hands a dialog's answer to the callback it was
// opened with.
using System;
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine;

public class MessageBoxManager : MonoBehaviour
{
    /// <summary>
    /// What a dialog is opened with. Dialogs with content of their own take it from their view model and
    /// are opened with empty args; the generic ones show these texts and answer through resultCallback.
    /// </summary>
    public class MessageBoxArgs
    {
        public string titleText;
        public string messageText;
        public string yesText;
        public string noText;
        public Action<MessageBoxResult> resultCallback;
    }

    /// <summary>
    /// One dialog: its object, the child of the manager named after it, and the args it is open with.
    /// While it is open its view binds to it under the dialog's name: the texts and the answer buttons.
    /// </summary>
    public class MessageBoxItem : BindableObject
    {
        internal readonly string name;
        internal readonly GameObject view;
        internal MessageBoxArgs args = new MessageBoxArgs();

        internal MessageBoxItem(MessageBoxManager owner, GameObject view)
        {
            this.name = view.name;
            this.view = view;
            YesCommand = new RelayCommand(() => owner.Answer(this, MessageBoxResult.Yes));
            NoCommand = new RelayCommand(() => owner.Answer(this, MessageBoxResult.No));
            CancelCommand = new RelayCommand(() => owner.Answer(this, MessageBoxResult.Cancel));
        }

        public string TitleText { get { return args.titleText; } }
        public string MessageText { get { return args.messageText; } }
        public string YesText { get { return args.yesText; } }
        public string NoText { get { return args.noText; } }

        public ICommand YesCommand { get; private set; }
        public ICommand NoCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        internal void Show(MessageBoxArgs args)
        {
            this.args = args;
            NotifyAllPropertiesChanged();
            view.SetActive(true);
        }
    }

    private class PendingBox
    {
        public string name;
        public MessageBoxArgs args;
        public int priority;
    }

    private static MessageBoxManager instance;

    private readonly Dictionary<string, MessageBoxItem> items = new Dictionary<string, MessageBoxItem>();
    private readonly List<string> openList = new List<string>();
    private readonly List<PendingBox> pendingList = new List<PendingBox>();

    public static MessageBoxManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        foreach (Transform child in transform)
        {
            items[child.name] = new MessageBoxItem(this, child.gameObject);
        }
    }

    /// <summary>
    /// The dialog of that name, or null when the scene has none.
    /// </summary>
    public MessageBoxItem GetMessageBoxItem(string name)
    {
        MessageBoxItem item;
        items.TryGetValue(name, out item);
        return item;
    }

    public void Open(string name, MessageBoxArgs args)
    {
        MessageBoxItem item = GetMessageBoxItem(name);
        if (item == null)
        {
            Debug.LogWarning("Message box '" + name + "' is not in the scene.");
            return;
        }
        item.Show(args);
        if (!openList.Contains(name))
        {
            openList.Add(name);
        }
        BindUtility.AddSource(item, name);
    }

    public void Close(string name)
    {
        Close(name, true);
    }

    /// <summary>
    /// Closing a dialog that is not open does nothing. Once no dialog is open, the first one waiting opens.
    /// The dialog's view plays its closing animation when animated is set; the stand-in draws nothing, so
    /// both close at once.
    /// </summary>
    public void Close(string name, bool animated)
    {
        if (!openList.Remove(name))
        {
            return;
        }
        MessageBoxItem item = items[name];
        item.view.SetActive(false);
        BindUtility.RemoveSource(item);

        if (openList.Count == 0 && pendingList.Count > 0)
        {
            PendingBox next = pendingList[0];
            pendingList.RemoveAt(0);
            Open(next.name, next.args);
        }
    }

    /// <summary>
    /// Opens the dialog now when none is open, else once the open ones have closed, after those waiting
    /// with a higher priority and those asked for before it with the same.
    /// </summary>
    public void PendingOpen(string name, MessageBoxArgs args, int priority = 0)
    {
        if (openList.Count == 0)
        {
            Open(name, args);
            return;
        }
        int index = pendingList.FindIndex(p => p.priority < priority);
        pendingList.Insert(index < 0 ? pendingList.Count : index, new PendingBox { name = name, args = args, priority = priority });
    }

    /// <summary>
    /// Closes a dialog asked for through PendingOpen, or drops it while it still waits.
    /// </summary>
    public void ClosePending(string name, bool animated)
    {
        pendingList.RemoveAll(p => p.name == name);
        Close(name, animated);
    }

    /// <summary>
    /// Only an open dialog answers, once. It closes before its callback runs, so the callback may open
    /// another dialog, or close this one again, which does nothing.
    /// </summary>
    private void Answer(MessageBoxItem item, MessageBoxResult result)
    {
        if (!openList.Contains(item.name))
        {
            return;
        }
        Action<MessageBoxResult> callback = item.args.resultCallback;
        Close(item.name, true);
        if (callback != null)
        {
            callback(result);
        }
    }
}
