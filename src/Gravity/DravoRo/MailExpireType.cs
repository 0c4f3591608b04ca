/*
 * Names when a mail expires: Never (0, the default), AfterSend (1) or SpecifiedDateTime (2).
 */
namespace Gravity.DravoRo
{
    public enum MailExpireType
    {
        Never,
        AfterSend,
        SpecifiedDateTime,
    }
}
