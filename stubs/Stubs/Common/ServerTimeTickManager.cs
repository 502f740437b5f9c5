// Stand-in for the maker's TorviTroCommon tick source: raises OnServerTimeTickEvent every 500 ms
// from a timer started on first use.
using System;
using System.Threading;

namespace TorviTroCommon.Common.Eargs
{
    public class EargsTimeTick : EventArgs
    {
        public DateTime Time { get; set; }
    }
}

namespace TorviTroCommon.Business
{
    using TorviTroCommon.Common.Eargs;

    public class ServerTimeTickManager
    {
        private static readonly Lazy<ServerTimeTickManager> Lazy = new Lazy<ServerTimeTickManager>(() => new ServerTimeTickManager());
        private readonly Timer _timer;

        public static ServerTimeTickManager Instance => Lazy.Value;

        public event EventHandler<EargsTimeTick> OnServerTimeTickEvent;

        private ServerTimeTickManager()
        {
            _timer = new Timer(_ => OnServerTimeTickEvent?.Invoke(this, new EargsTimeTick { Time = DateTime.Now }), null, 500, 500);
        }
    }
}
