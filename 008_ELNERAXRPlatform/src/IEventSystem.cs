/*
 * Typed event bus: listeners subscribe per IEvent type, and Invoke passes them a given or newly
 * constructed instance.
 */
using System;

namespace ELNERA.XRPlatform {
    public interface IEventSystem {
        void Invoke<T>(T @event) where T : IEvent;
        void Invoke<T>() where T : IEvent, new();
        void AddListener<T>(Action<T> action) where T : IEvent;
        void RemoveListener<T>(Action<T> action) where T : IEvent;
    }
}
