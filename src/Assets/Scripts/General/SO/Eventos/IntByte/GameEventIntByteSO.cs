/*
 * Event asset carrying an int and a byte: Raise walks the listeners from last to first, so one may
 * unregister itself mid-raise without the loop skipping another.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(menuName = "SO/Events/EventIntByte")]
public class GameEventIntByteSO : ScriptableObject {
    
    private List<GameEventIntByteListener> listeners = new List<GameEventIntByteListener>();

    public virtual void Raise(int num, byte _event){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(num, _event);
    }

    public virtual void RegisterListener(GameEventIntByteListener listener) { listeners.Add(listener); }

    
    public virtual void UnregisterListener(GameEventIntByteListener listener) { listeners.Remove(listener); }
}
