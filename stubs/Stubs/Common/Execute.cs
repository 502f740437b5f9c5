// Stand-in for the maker's TorviTroCommon UI-thread helper. It marshals through the
// SynchronizationContext that the start code hands it; with none set, or on that context already,
// the action runs inline.
using System;
using System.Threading;

namespace TorviTroCommon.Common.Common
{
    public static class Execute
    {
        private static SynchronizationContext _context;

        public static bool HasUiContext => _context != null;

        public static void Initialize(SynchronizationContext context)
        {
            _context = context;
        }

        public static void OnUiThread(Action action, bool sync = true)
        {
            if (_context == null || SynchronizationContext.Current == _context)
            {
                action();
            }
            else if (sync)
            {
                _context.Send(_ => action(), null);
            }
            else
            {
                _context.Post(_ => action(), null);
            }
        }
    }
}
