// Replaces Prism's event aggregator (Prism.Events)
using System.Reflection;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public class SubscriptionToken { }

    public interface IEventAggregator { TEvent GetEvent<TEvent>() where TEvent : EventBase, new(); }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> events = new();
        readonly SynchronizationContext context = SynchronizationContext.Current;

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out var e)) events[typeof(TEvent)] = e = new TEvent { Context = context };
                return (TEvent)e;
            }
        }
    }

    public abstract class EventBase
    {
        // A subscriber is held weakly unless keepSubscriberReferenceAlive (or a static method)
        sealed class Subscription
        {
            public readonly SubscriptionToken Token = new();
            public ThreadOption Option;
            Delegate strong; WeakReference target; MethodInfo method; Type type;

            public Subscription(Delegate d, ThreadOption option, bool keep)
            {
                Option = option;
                if (keep || d.Target == null) strong = d;
                else { target = new WeakReference(d.Target); method = d.Method; type = d.GetType(); }
            }

            public Delegate Get() => strong ?? (target.Target is { } t ? Delegate.CreateDelegate(type, t, method) : null);
        }

        readonly List<Subscription> subscriptions = new();
        internal SynchronizationContext Context;

        protected SubscriptionToken Add(Delegate action, ThreadOption option, bool keep)
        {
            var s = new Subscription(action, option, keep);
            lock (subscriptions) subscriptions.Add(s);
            return s.Token;
        }

        protected void Remove(Delegate action)
        {
            lock (subscriptions) { var s = subscriptions.FirstOrDefault(x => Equals(x.Get(), action)); if (s != null) subscriptions.Remove(s); }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions) subscriptions.RemoveAll(s => s.Token == token);
        }

        protected void Fire(Action<Delegate> call)
        {
            var live = new List<(Delegate, ThreadOption)>();
            lock (subscriptions)
                foreach (var s in subscriptions.ToArray())
                    if (s.Get() is { } d) live.Add((d, s.Option)); else subscriptions.Remove(s);
            foreach (var (d, option) in live)
            {
                // When the aggregator caught no SynchronizationContext, a UIThread subscriber runs
                // here on the publishing thread. Prism instead throws InvalidOperationException
                // when such a subscription is made.
                if (option == ThreadOption.UIThread && Context != null) Context.Post(_ => call(d), null);
                else if (option == ThreadOption.BackgroundThread) Task.Run(() => call(d));
                else call(d);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) => Add(action, threadOption, keepSubscriberReferenceAlive);
        public void Unsubscribe(Action action) => Remove(action);
        public void Publish() => Fire(d => ((Action)d)());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) => Add(action, threadOption, keepSubscriberReferenceAlive);
        public void Unsubscribe(Action<TPayload> action) => Remove(action);
        public void Publish(TPayload payload) => Fire(d => ((Action<TPayload>)d)(payload));
    }
}
