/*
 * Event asset carrying one string: Raise gives it to each registered listener, last registered
 * first. Registration appends without a duplicate check, and the list is not serialized into the
 * asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventString")]
public class GameEventStringSO : ScriptableObject {
    private List<GameEventStringListener> listeners = new List<GameEventStringListener>();

    public virtual void Raise(string cad){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(cad);
    }

    public virtual void RegisterListener(GameEventStringListener listener) { listeners.Add(listener); }

    public virtual void UnregisterListener(GameEventStringListener listener) { listeners.Remove(listener); }
}
