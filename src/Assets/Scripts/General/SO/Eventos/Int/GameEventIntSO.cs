/*
 * Event asset carrying one int: Raise hands the value to each registered listener, newest first.
 * Register appends without checking, so a listener added twice receives each raise twice.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventInt")]
public class GameEventIntSO : ScriptableObject {
    private List<GameEventIntListener> listeners = new List<GameEventIntListener>();

    public virtual void Raise(int num){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(num);
    }

    public virtual void RegisterListener(GameEventIntListener listener) { listeners.Add(listener); }

    
    public virtual void UnregisterListener(GameEventIntListener listener) { listeners.Remove(listener); }
}
