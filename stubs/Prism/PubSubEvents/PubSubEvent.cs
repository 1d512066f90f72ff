// Stand-in for Prism 5 (Microsoft.Practices.Prism.PubSubEvents.EventBase, PubSubEvent<TPayload>): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>Base of the events an <see cref="IEventAggregator"/> hands out.</summary>
    public abstract class EventBase
    {
    }

    /// <summary>
    /// An event with a payload. Subscribers are held weakly (as in Prism's default): a subscriber
    /// whose target object has been collected is dropped, so subscribing does not keep it alive.
    /// Publishing calls the live subscribers on the publisher's thread, in subscription order.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(Action<TPayload> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(action));
            }
        }

        /// <summary>Removes the first subscription made with the same target and method.</summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Matches(subscriber));
                if (index >= 0)
                {
                    _subscriptions.RemoveAt(index);
                }
            }
        }

        public void Publish(TPayload payload)
        {
            List<Action<TPayload>> live = new List<Action<TPayload>>();
            lock (_subscriptions)
            {
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<TPayload> action = _subscriptions[i].GetAction();
                    if (action == null)
                    {
                        _subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        live.Insert(0, action);
                    }
                }
            }

            foreach (Action<TPayload> action in live)
            {
                action(payload);
            }
        }

        /// <summary>A delegate kept without holding its target alive.</summary>
        private sealed class Subscription
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Action<TPayload> _staticAction;

            public Subscription(Action<TPayload> action)
            {
                if (action.Target == null)
                {
                    _staticAction = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                }

                _method = action.Method;
            }

            public Action<TPayload> GetAction()
            {
                if (_staticAction != null)
                {
                    return _staticAction;
                }

                object target = _target.Target;
                return target == null ? null : (Action<TPayload>)_method.CreateDelegate(typeof(Action<TPayload>), target);
            }

            public bool Matches(Action<TPayload> action)
            {
                if (action == null || action.Method != _method)
                {
                    return false;
                }

                return _staticAction != null ? action.Target == null : ReferenceEquals(_target.Target, action.Target);
            }
        }
    }
}
