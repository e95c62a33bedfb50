/*
 * Event asset carrying two ints and a byte: Raise calls the listeners from last to first with the
 * same values. The listener list is a private field Unity does not serialize, so subscriptions are
 * never saved into the asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventIntIntByte")]
public class GameEventIntIntByteSO : ScriptableObject {
    private List<GameEventIntIntByteListener> listeners = new List<GameEventIntIntByteListener>();

    public virtual void Raise(int num1, int num2, byte _event){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(num1, num2, _event);
    }

    public virtual void RegisterListener(GameEventIntIntByteListener listener) { listeners.Add(listener); }

    
    public virtual void UnregisterListener(GameEventIntIntByteListener listener) { listeners.Remove(listener); }
}
