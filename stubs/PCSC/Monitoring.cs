// Stand-in for PCSC.Monitoring and PCSC.Reactive(.Events): monitors that report the virtual reader and its card as present.
using PCSC.Reactive.Events;

namespace PCSC.Monitoring
{
    public interface IMonitorFactory { }
    public interface IDeviceMonitorFactory { }
    public class MonitorFactory : IMonitorFactory { }
    public class DeviceMonitorFactory : IDeviceMonitorFactory { }
}

namespace PCSC.Reactive
{
    using PCSC.Monitoring;

    public static class MonitorFactoryExtensions
    {
        public static IObservable<DeviceMonitorEvent> CreateObservable(this IDeviceMonitorFactory factory, SCardScope scope) =>
            new Events<DeviceMonitorEvent>(new DeviceMonitorInitialized { Readers = [VirtualReader.Name] });

        /// <summary>
        /// Reader names other than the virtual reader yield no events in this stub, whereas the
        /// library's monitor reports on every reader it is given.
        /// </summary>
        public static IObservable<MonitorEvent> CreateObservable(this IMonitorFactory factory, SCardScope scope, IReadOnlyCollection<string> readerNames) =>
            new Events<MonitorEvent>(readerNames.Where(n => n == VirtualReader.Name)
                .SelectMany(n => new MonitorEvent[] { new MonitorInitialized { ReaderName = n }, new CardInserted { ReaderName = n } }).ToArray());

        // Sends its events to each subscriber on subscription; the monitor then stays quiet.
        class Events<T>(params T[] items) : IObservable<T>, IDisposable
        {
            public IDisposable Subscribe(IObserver<T> observer)
            {
                foreach (var e in items) observer.OnNext(e);
                return this;
            }
            public void Dispose() { }
        }
    }
}

namespace PCSC.Reactive.Events
{
    public abstract class DeviceMonitorEvent { public IReadOnlyList<string> Readers { get; init; } = []; }
    public class DeviceMonitorInitialized : DeviceMonitorEvent { }
    public class ReadersAttached : DeviceMonitorEvent { }
    public class ReadersDetached : DeviceMonitorEvent { }

    public abstract class MonitorEvent { public string ReaderName { get; init; } }
    public class MonitorCardInfoEvent : MonitorEvent { }
    public class MonitorInitialized : MonitorCardInfoEvent { }
    public class CardInserted : MonitorCardInfoEvent { }
    public class CardRemoved : MonitorCardInfoEvent { }
    public class CardStatusChanged : MonitorCardInfoEvent { }
}
