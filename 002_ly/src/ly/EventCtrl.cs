using System.Collections.Generic;

namespace ly
{
    /// <summary>
    /// Calls the functions subscribed to a numbered event, in the order they subscribed.
    /// </summary>
    public class EventCtrl
    {
        public delegate void EventProcessFunc(CEventBaseArgs kArgs);

        private Dictionary<uint, EventProcessFunc> mkEvents = new Dictionary<uint, EventProcessFunc>();

        public void SubscribeEvent(uint uiEvent, ref EventProcessFunc kFunc)
        {
            EventProcessFunc kOld;
            mkEvents.TryGetValue(uiEvent, out kOld);
            mkEvents[uiEvent] = kOld + kFunc;
        }

        public void UnSubscribeEvent(uint uiEvent, ref EventProcessFunc kFunc)
        {
            EventProcessFunc kOld;
            if (mkEvents.TryGetValue(uiEvent, out kOld))
            {
                mkEvents[uiEvent] = kOld - kFunc;
            }
        }

        public void FireEvent(uint uiEvent, CEventBaseArgs kArgs)
        {
            EventProcessFunc kFunc;
            if (mkEvents.TryGetValue(uiEvent, out kFunc) && kFunc != null)
            {
                kFunc(kArgs);
            }
        }
    }
}
