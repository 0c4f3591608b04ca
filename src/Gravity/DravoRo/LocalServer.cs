/*
 * Runs a local server in-process beside a network client. Init wires singleton client services to
 * a LocalServerService and a network proxy. Update pumps network messages and then runs queued
 * server actions, and Shutdown stops the network before ending the game. Init must run before
 * Update or Shutdown, because until then the fields are null.
 */
using Gravity.Configurations;
using Gravity.DravoRo;
using Gravity.DravoRo;
using Gravity.DravoRo;
using System.IO.Compression;
using Gravity.DataBinding;
using Gravity.Configurations;

namespace Gravity.DravoRo
{
    public class LocalServer : IServer
    {
        private LocalServerService localServerService;
        private ServerServiceWrapper serverServiceWrapper;
        private NetworkCore networkClient;

        public LocalServer()
        {
        }

        public void Init()
        {
            this.networkClient = NetworkCore.Instance;

            var clientService = ClientService.Instance;
            var clientNetworkService = ClientNetworkService.Instance;
            // One proxy instance is shared: both the local server service and the client network
            // service are given it as their remote server.
            var remoteServerService = new ServerNetworkServiceProxy(networkClient.Client);

            localServerService = LocalServerService.Instance;
            localServerService.clientService = clientService;
            localServerService.remoteServerService = remoteServerService;
            localServerService.Init();

            serverServiceWrapper = new ServerServiceWrapper(localServerService);

            clientNetworkService.ServerService = remoteServerService;
            clientService.ServerService = serverServiceWrapper;

            networkClient.Handlers.AddHandlers(clientNetworkService.handlers);
        }

        public void Update()
        {
            networkClient.GetMessage();
            // Drains the wrapper's queue, so each queued action runs on the thread that calls
            // Update, after this call's network messages have been fetched.
            var queue = serverServiceWrapper.GetQueue();
            while (queue.Count > 0)
            {
                var action = queue.Dequeue();
                action.Invoke();
            }
        }

        public void Shutdown()
        {
            networkClient.Shutdown();
            localServerService.EndGame();
            localServerService.Shutdown();
        }
    }
}
