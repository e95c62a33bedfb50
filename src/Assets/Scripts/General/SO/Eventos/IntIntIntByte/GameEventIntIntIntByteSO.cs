/*
 * Event asset carrying three ints and a byte: Raise calls listeners newest first. Registering
 * appends without a duplicate check and unregistering removes one entry, so calls must be paired,
 * as the listener's OnEnable and OnDisable do.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventIntIntIntByte")]
public class GameEventIntIntIntByteSO : ScriptableObject {
    private List<GameEventIntIntIntByteListener> listeners = new List<GameEventIntIntIntByteListener>();

    public virtual void Raise(int num1, int num2, int num3, byte _event){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(num1, num2, num3, _event);
    }

    public virtual void RegisterListener(GameEventIntIntIntByteListener listener) { listeners.Add(listener); }

    
    public virtual void UnregisterListener(GameEventIntIntIntByteListener listener) { listeners.Remove(listener); }
}
