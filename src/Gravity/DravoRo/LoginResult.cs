/*
 * Lists login outcomes from Success (0) to AlreadyLogin (4), and ReplyLogout reuses it too.
 */
namespace Gravity.DravoRo
{
    public enum LoginResult
    {
        Success,
        InvalidUsername,
        InvalidPassword,
        PasswordNotMatch,
        AlreadyLogin
    }
}
