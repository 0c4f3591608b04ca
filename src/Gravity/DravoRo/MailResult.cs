/*
 * Reports a mail request as Success (0) or InvalidMailID (1).
 */
namespace Gravity.DravoRo
{
    public enum MailResult
    {
        Success,
        InvalidMailID,
    }
}
