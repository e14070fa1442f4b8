/*
 * A single event hub, created on first use, is kept across scene loads and passes events by
 * EventID to callbacks, each stored with the behaviour that registered it. Any behaviour can reach
 * the hub through the extension methods. A callback stays registered until its owner is destroyed;
 * the next post of that id then prunes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum EventID
{
    None,
    OnPause,
    OnUnPause,
    CAN_DOWNLOAD,
    DOWNLOAD_START,
    DOWNLOAD_SUCCESS,
    DOWNLOAD_FAILED,
    HOME_ONCLICK_PART,
    HOME_LOADING_PROFILE_SUCCESS,
    HOME_SHOW_HOME,
    HOME_SHOW_BLOCK_INPUT,
    HOME_SHOW_PART,
    HOME_SHOW_INFO_PART,
    HOME_SHOW_LEARN_GUIDE,
    HOME_SHOW_END_LEVEL_TOTAL,
    HOME_SHOW_TODAY_LEARN,
    HOME_SHOW_DOWNLOAD,
    HOME_SHOW_REPORT,
    HOME_SHOW_VOTE_ENERGY,
    SHOW_LOADING_CIRCLE,
    SHOW_LOADING_ALL,
    SHOW_BOTTOM_MENU,
    SHOW_NETWORK_DISCONNECT
}

/// <summary>
/// Hands each posted event to every live listener of its id; a destroyed listener gets no calls.
/// </summary>
public class EventDispatcher : MonoBehaviour
{
    private static EventDispatcher instance;

    private Dictionary<EventID, List<KeyValuePair<MonoBehaviour, Action<object>>>> listeners = new Dictionary<EventID, List<KeyValuePair<MonoBehaviour, Action<object>>>>();

    public static EventDispatcher Instance
    {
        get
        {
            // Unity's overloaded null check is also true for an instance whose object was
            // destroyed, so a fresh hub is made then.
            if (instance == null)
            {
                GameObject go = new GameObject("EventDispatcher");
                instance = go.AddComponent<EventDispatcher>();
                // Kept across scene loads, so listeners from earlier scenes stay listed until
                // their owners are destroyed.
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    public void RegisterListener(MonoBehaviour listener, EventID eventID, Action<object> callback)
    {
        if (!listeners.ContainsKey(eventID))
        {
            listeners.Add(eventID, new List<KeyValuePair<MonoBehaviour, Action<object>>>());
        }
        // Duplicates are not checked: registering the same callback twice makes it run twice per
        // post.
        listeners[eventID].Add(new KeyValuePair<MonoBehaviour, Action<object>>(listener, callback));
    }

    public void PostEvent(EventID eventID, object param)
    {
        if (!listeners.ContainsKey(eventID))
        {
            return;
        }
        // Unity's overloaded == makes a destroyed behaviour equal null, so dead owners are dropped
        // before dispatch.
        listeners[eventID].RemoveAll(x => x.Key == null);
        // The copy lets a callback register listeners for the same id without breaking the loop;
        // those new listeners miss this post.
        foreach (var item in listeners[eventID].ToArray())
        {
            // Checked again because an earlier callback in this loop may have destroyed this
            // owner.
            if (item.Key != null)
            {
                item.Value(param);
            }
        }
    }
}

public static class EventDispatcherExtension
{
    public static void RegisterListener(this MonoBehaviour listener, EventID eventID, Action<object> callback)
    {
        EventDispatcher.Instance.RegisterListener(listener, eventID, callback);
    }

    /// <summary>
    /// The receiver only makes the call available on any behaviour; it is not passed to listeners.
    /// </summary>
    public static void PostEvent(this MonoBehaviour listener, EventID eventID, object param = null)
    {
        EventDispatcher.Instance.PostEvent(eventID, param);
    }
}
