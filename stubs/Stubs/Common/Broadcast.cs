// Stand-in for the maker's TorviTroCommon broadcast bus: a named in-process event bus; a push
// reaches every handler registered under that name, cast to its type.
using System;
using System.Collections.Generic;

namespace TorviTroCommon.Common.Utils
{
    public static class Broadcast
    {
        private static readonly Dictionary<string, List<Action<object>>> Handlers = new Dictionary<string, List<Action<object>>>();

        public static void RegisterBroadcast<T>(string name, Action<T> handler)
        {
            lock (Handlers)
            {
                if (!Handlers.TryGetValue(name, out var list))
                {
                    Handlers[name] = list = new List<Action<object>>();
                }
                list.Add(value => handler((T)value));
            }
        }

        public static void UninstallBroadcast(string name)
        {
            lock (Handlers)
            {
                Handlers.Remove(name);
            }
        }

        public static void PushBroadcast(string name, object value)
        {
            Action<object>[] targets;
            lock (Handlers)
            {
                if (!Handlers.TryGetValue(name, out var list)) return;
                targets = list.ToArray();
            }
            foreach (var target in targets)
            {
                target(value);
            }
        }
    }
}
