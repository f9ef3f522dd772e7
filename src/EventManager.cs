/*
 * Type-keyed publish/subscribe hub. Each listener is wrapped in a delegate that casts the base
 * event to its own type and is stored per event type. Invoke calls every wrapper registered for
 * the event's runtime type. Storage is created lazily by whichever public method runs first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventManager : Singleton<EventManager>
{
    private delegate void InternalDelegate(EventBase e);
    public delegate void EventDelegate<T>(T e) where T : EventBase;

    private Dictionary<Type, List<InternalDelegate>> listeners;
    private Dictionary<Delegate, InternalDelegate> listenersLookup;
    private bool isInitialized;

    public void AddListener<T>(EventDelegate<T> listener) where T : EventBase
    {
        if (!isInitialized)
        {
            Initialize();
        }

        InternalDelegate internalListener = e => listener(e as T);
        // This maps the caller's delegate to its wrapper so RemoveListener can find it. Adding the
        // same delegate again overwrites this entry, while both wrappers stay in the list.
        listenersLookup[listener] = internalListener;
        if (listeners.ContainsKey(typeof(T)))
        {
            listeners[typeof(T)].Add(internalListener);
        }
        else
        { 
            listeners[typeof(T)] = new List<InternalDelegate>{ internalListener };
        }
    }

    public void RemoveListener<T>(EventDelegate<T> listener) where T : EventBase
    {
        if (!isInitialized)
        {
            Initialize();
        }

        // Throws KeyNotFoundException if the delegate was never added.
        var internalListener = listenersLookup[listener];
        listeners[typeof(T)].Remove(internalListener);
    }

    public void Invoke<T>(T e) where T : EventBase
    {
        if (!isInitialized)
        {
            Initialize();
        }

		// Matching uses the exact runtime type, so listeners on a base event type do not receive
		// derived events.
		if (listeners.ContainsKey(e.GetType()))
        {
            // ToList to fix issue when removing listeners whilst iterating
            foreach (var listener in listeners[e.GetType()].ToList())
            {
                listener(e);
            }
        }
    }

    private void Initialize()
    {
        listeners = new Dictionary<Type, List<InternalDelegate>>();
        listenersLookup = new Dictionary<Delegate, InternalDelegate>();
        isInitialized = true;
    }
}
