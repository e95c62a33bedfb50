/*
 * Event asset carrying an int, a bool and a byte: Raise passes them to each registered listener,
 * last registered first. Registration does not check for duplicates, and the list is not saved
 * with the asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventIntBoolByte")]
public class GameEventIntBoolByteSO : ScriptableObject {
    private List<GameEventIntBoolByteListener> listeners = new List<GameEventIntBoolByteListener>();

    public virtual void Raise(int num, bool state, byte _event){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(num, state, _event);
    }

    public virtual void RegisterListener(GameEventIntBoolByteListener listener) { listeners.Add(listener); }

    
    public virtual void UnregisterListener(GameEventIntBoolByteListener listener) { listeners.Remove(listener); }
}
