// Stand-in for HandyControl's data types (HandyControl.Data).
using System.Windows;

namespace HandyControl.Data
{
    public class GrowlInfo
    {
        public string Message { get; set; }

        public int WaitTime { get; set; } = 3;
    }

    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info)
        {
            Info = info;
        }

        public T Info { get; set; }
    }
}
