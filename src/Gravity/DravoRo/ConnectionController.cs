using System;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Connects the network client to the game server and holds the login session. The server's
    /// address is a setting: the environment variables GAME_SERVER_HOST and GAME_SERVER_PORT,
    /// this machine by default.
    /// </summary>
    public class ConnectionController
    {
        private const string DefaultHost = "localhost";
        private const int DefaultPort = 14242;

        public static ConnectionController Instance
        {
            get { return Nested.instance; }
        }

        private class Nested
        {
            static Nested() { }
            internal static readonly ConnectionController instance = new ConnectionController();
        }

        private ConnectionController()
        {
            this.SessionController = new SessionController();
            this.Reconnect();
        }

        public SessionController SessionController { get; private set; }

        /// <summary>
        /// Connects the client again to the server the settings name.
        /// </summary>
        public void Reconnect()
        {
            string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? DefaultHost;
            string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            NetworkCore.Instance.Client.Connect(host, port == null ? DefaultPort : int.Parse(port));
        }
    }
}
