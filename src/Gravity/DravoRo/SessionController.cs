using System;

namespace Gravity.DravoRo
{
    /// <summary>
    /// The login session with the game server: LoggedIn when the server accepts the login,
    /// LoggedOut when it ends the session.
    /// </summary>
    public class SessionController
    {
        public event Action LoggedIn;
        public event Action LoggedOut;

        internal SessionController()
        {
            ClientNetworkService.Instance.ReplyLoginEvent += this.OnReplyLogin;
            ClientNetworkService.Instance.ReplyLogoutEvent += this.OnReplyLogout;
        }

        private void OnReplyLogin(LoginResult result)
        {
            if (result == LoginResult.Success && this.LoggedIn != null)
            {
                this.LoggedIn();
            }
        }

        private void OnReplyLogout(LoginResult result)
        {
            if (this.LoggedOut != null)
            {
                this.LoggedOut();
            }
        }
    }
}
