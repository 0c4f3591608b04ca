/*
 * Holds the notice board's title and content as bindable properties and fills them from the
 * server's notice board reply. Start registers the view model for binding and subscribes to the
 * reply event, and OnDestroy undoes both. A reply changes nothing when it is disabled or is not
 * rich text.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

//Time:2/27/2019 6:44:56 PM
public class NoticeboardViewModel : BindableMonoBehaviour
{
    #region constant

    private const string BindingName = "NoticeboardViewModel";

    #endregion constant

    #region fields

    private ClientNetworkService client;

    #region Notice

    private string title;

    private string content;

    #endregion Notice

    #endregion fields

    #region method

    #region properties

    #region Notice

    public string Title
    {
        get
        {
            return title;
        }
        set
        {
            SetProperty(ref title, value, "Title");
        }
    }

    public string Content
    {
        get
        {
            return content;
        }
        set
        {
            SetProperty(ref content, value, "Content");
        }
    }

    #endregion Notice

    #endregion properties

    #region command

    public ICommand ExitCommand { get; private set; }

    #endregion command

    #endregion method

    #region Unity method

    private void Start()
    {
        client = ClientNetworkService.Instance;

        ExitCommand = new RelayCommand(ExitAction, null);

        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.AddSource(this, BindingName);
        }

        if (client != null)
        {
            client.ReplyGetNoticeboardEvent += OnReplyGetNoticeboardEvent;
        }
    }

    #endregion Unity method

    private void OnDestroy()
    {
        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.RemoveSource(this);
        }
        if (client != null)
        {
            client.ReplyGetNoticeboardEvent -= OnReplyGetNoticeboardEvent;
        }
    }

    /// <summary>
    /// Disabled notices are skipped entirely. Only rich-text notices update Title and Content and
    /// mark the notice board as received in GameStateManager, so other content types leave both the
    /// texts and the flag unchanged.
    /// </summary>
    private void OnReplyGetNoticeboardEvent(NoticeboardMessage msg)
    {
        if (!msg.enabled)
        {
            return;
        }
        if (msg.contentType == NoticeboardContentType.RichText)
        {
            Title = msg.title;
            Content = msg.content;
            GameStateManager.Instance.IsGetNoticeboard = true;
        }
    }

    private void ExitAction()
    {
    }
}
