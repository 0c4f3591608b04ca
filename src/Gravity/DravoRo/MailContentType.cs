/*
 * Names a mail body's format: RichText (0, the default), Html (1) or URL (2).
 */
namespace Gravity.DravoRo
{
    public enum MailContentType
    {
        RichText,
        Html,
        URL,
    }
}
