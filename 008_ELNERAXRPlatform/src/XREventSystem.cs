/*
 * Dispatches events by their static type: AddListener wraps each typed callback into an
 * object-taking action stored under typeof(T), and Invoke calls that type's actions in
 * registration order. Removal matches listeners by the delegate's hash code rather than by
 * reference.
 */
using System;
using System.Collections.Generic;

namespace ELNERA.XRPlatform
{
    /// <inheritdoc />
    public class XREventSystem : IEventSystem
    {
        public void Invoke<T>() where T : IEvent, new()
        {
            this.Invoke(new T());
        }

        public void Invoke<T>(T @event) where T : IEvent
        {
            // Lookup uses the compile-time T, so an event passed as a base type reaches only
            // listeners registered for that base type.
            if (!_listenMap.TryGetValue(typeof(T), out var list))
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                var data = list[i];
                data.Action(@event);
            }
        }

        public void AddListener<T>(Action<T> action) where T : IEvent
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action), "Listener should not be null");
            }

            if (!_listenMap.TryGetValue(typeof(T), out var list))
            {
                list = new List<ListenerData>();
                _listenMap.Add(typeof(T), list);
            }

            // The original delegate's hash is stored because the wrapping lambda is a new delegate
            // that could not be matched on removal.
            var newData = new ListenerData
            { 
                HashCode = action.GetHashCode(),	
                Action = (arg) => action((T)arg)
            };
            list.Add(newData);
        }

        public void RemoveListener<T>(Action<T> action) where T : IEvent
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action), "Listener should not be null");
            }

            if (!_listenMap.TryGetValue(typeof(T), out var list))
            {
                return;
            }

            // Every entry with an equal hash is removed, so a delegate added twice and removed
            // once is gone entirely; walking backward keeps indices valid while removing.
            var hash = action.GetHashCode();
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].HashCode == hash)
                {
                    list.RemoveAt(i);
                }
            }
        }

        #region Privates
        private readonly Dictionary<Type, List<ListenerData>> _listenMap = 
            new Dictionary<Type, List<ListenerData>>();

        private struct ListenerData
        {
            public Action<object> Action;
            public int HashCode;
        }
        #endregion
    }
}
