/*
 * Event asset carrying two ints: Raise calls each registered listener, newest first. Remove drops
 * only the first matching entry, so a listener registered twice stays subscribed once.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventIntInt")]
public class GameEventIntIntSO : ScriptableObject {
    private List<GameEventIntIntListener> listeners = new List<GameEventIntIntListener>();

    public virtual void Raise(int num1, int num2){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(num1, num2);
    }

    public virtual void RegisterListener(GameEventIntIntListener listener) { listeners.Add(listener); }

    
    public virtual void UnregisterListener(GameEventIntIntListener listener) { listeners.Remove(listener); }
}
