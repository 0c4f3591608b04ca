using System.Reflection; 
using System.Collections.Generic;

namespace Gravity
{
	/// <summary>
	/// Network message handlers.
	/// </summary>
	public class NetworkMessageHandlers
    {
		/// <summary>
		/// Logs under this class's full type name, which the UnityLogger type filter matches
		/// against.
		/// </summary>
		private  static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Dictionary<ushort, NetworkMessageDelegate> handlers;

		public NetworkMessageHandlers()
        {
            handlers = new Dictionary<ushort, NetworkMessageDelegate>();
        }

		/// <summary>
		/// Registers the network message call back.
		/// </summary>
		/// <param name="msgType">Message type.</param>
		/// <param name="handler">Handler.</param>
        public void RegisterHandler(ushort msgType, NetworkMessageDelegate handler)
        {
	        if (handler == null)
	        {
                logger.Error("Handler is null");
		        return;
	        }
            if (handlers.ContainsKey(msgType))
	        {
                logger.Warn("Replace replace {0}",msgType);
		        // The old entry is removed first because Dictionary.Add throws on a duplicate key.
		        handlers.Remove(msgType);
	        }
            logger.Trace("RegisterHandler msgType: {0} handler {1}", msgType, handler.Method.Name);
	        handlers.Add(msgType, handler);
        }

		/// <summary>
		/// Unregister the specified message type.
		/// </summary>
		/// <param name="msgType">Message type.</param>
        public void UnregisterHandler(ushort msgType)
        {
	        if (!handlers.ContainsKey(msgType))
	        {
                logger.Warn("Unregistered msgType "+msgType);
		        return;
	        }
            logger.Trace("UnregisterHandler msgType: {0}",msgType);
	        handlers.Remove(msgType);
        }

        /// <summary>
        /// Add all the handlers.When two modules has same handlers, use this function.
        /// </summary>
        /// <param name="newHandlers"></param>
		public void AddHandlers(NetworkMessageHandlers newHandlers)
        {
	        foreach (var kv in newHandlers.handlers)
	        {
		        handlers[kv.Key] = kv.Value;
	        }
        }


		/// <summary>
		/// Gets the message handler.
		/// </summary>
		/// <returns>The handler.</returns>
		/// <param name="msgType">Message type.</param>
        public NetworkMessageDelegate GetHandler(ushort msgType)
        {
	        if (handlers.ContainsKey(msgType))
	        {
		        return handlers[msgType];
	        }
	        return null;
        }
    }
}
