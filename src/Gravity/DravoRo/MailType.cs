/*
 * Marks a mail as sent by the System (0, the default) or by a User (1).
 */
namespace Gravity.DravoRo
{
    public enum MailType
    {
        System,
        User
    }
}
