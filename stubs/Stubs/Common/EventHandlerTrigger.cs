// Stand-in for the maker's TorviTroCommon event helper: raises a handler when it is not null.
using System;

namespace TorviTroCommon.Common
{
    public static class EventHandlerTrigger
    {
        public static void TriggerEvent<T>(this EventHandler<T> handler, object sender, T args)
        {
            handler?.Invoke(sender, args);
        }
    }
}
