/*
 * Holds a notice's enabled flag, title, content type and content text.
 */
namespace Gravity.DravoRo
{
    public class NoticeboardMessage
    {
        public bool enabled;
        public string title;
        public NoticeboardContentType contentType;
        public string content;
    }
}
