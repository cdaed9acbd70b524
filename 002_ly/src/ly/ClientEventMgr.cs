using System.Collections.Generic;

namespace ly
{
    /// <summary>
    /// The client's event hub: parts of the game subscribe to a ClientEvent and are called, in
    /// the order they subscribed, whenever some other part fires it.
    /// </summary>
    public class ClientEventMgr
    {
        public delegate void ClientEventFunc(CEventBaseArgs kArgs);

        private static ClientEventMgr sInstance = null;
        private Dictionary<ClientEvent, ClientEventFunc> mkEvents = new Dictionary<ClientEvent, ClientEventFunc>();
        private Queue<KeyValuePair<ClientEvent, CEventBaseArgs>> mkPosted = new Queue<KeyValuePair<ClientEvent, CEventBaseArgs>>();

        public static ClientEventMgr GetInstance()
        {
            if (sInstance == null)
            {
                sInstance = new ClientEventMgr();
            }
            return sInstance;
        }

        public void SubscribeClientEvent(ClientEvent eEvent, ClientEventFunc kFunc)
        {
            ClientEventFunc kOld;
            mkEvents.TryGetValue(eEvent, out kOld);
            mkEvents[eEvent] = kOld + kFunc;
        }

        public void UnsubscribeClientEvent(ClientEvent eEvent, ClientEventFunc kFunc)
        {
            ClientEventFunc kOld;
            if (mkEvents.TryGetValue(eEvent, out kOld))
            {
                mkEvents[eEvent] = kOld - kFunc;
            }
        }

        public void FireEvent(ClientEvent eEvent, CEventBaseArgs kArgs)
        {
            ClientEventFunc kFunc;
            if (mkEvents.TryGetValue(eEvent, out kFunc) && kFunc != null)
            {
                kFunc(kArgs);
            }
        }

        /// <summary>Queues the event; it is fired by the next UpdateMsgPump.</summary>
        public void PostEvent(ClientEvent eEvent, CEventBaseArgs kArgs)
        {
            mkPosted.Enqueue(new KeyValuePair<ClientEvent, CEventBaseArgs>(eEvent, kArgs));
        }

        /// <summary>Fires the events posted before this call.</summary>
        public void UpdateMsgPump()
        {
            for (int i = mkPosted.Count; i > 0; --i)
            {
                KeyValuePair<ClientEvent, CEventBaseArgs> kPosted = mkPosted.Dequeue();
                FireEvent(kPosted.Key, kPosted.Value);
            }
        }
    }
}
