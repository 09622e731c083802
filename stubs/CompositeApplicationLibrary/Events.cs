// Stand-in for the Composite Application Library for WPF: only the members that the project
// calls, written for this project. See README.md.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Microsoft.Practices.Composite.Events
{
    /// <summary>
    /// Hands out one event object per event type, so publishers and subscribers meet.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            lock (_events)
            {
                object found;
                if (!_events.TryGetValue(typeof(TEventType), out found))
                {
                    found = new TEventType();
                    _events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }
}

namespace Microsoft.Practices.Composite.Presentation.Events
{
    /// <summary>
    /// An event with a payload; Publish calls every subscriber on the publishing thread.
    /// </summary>
    public class CompositePresentationEvent<TPayload>
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers)
                _subscribers.Add(action);
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] subscribers;
            lock (_subscribers)
                subscribers = _subscribers.ToArray();
            foreach (Action<TPayload> subscriber in subscribers)
                subscriber(payload);
        }
    }
}
