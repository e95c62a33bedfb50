/*
 * Event asset carrying an int and a string: Raise passes both, the string even when null, to each
 * listener, newest first. Duplicate registrations are kept, and each one is called.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventIntString")]
public class GameEventIntStringSO : ScriptableObject
{
    private List<GameEventIntStringListener> listeners = new List<GameEventIntStringListener>();

    public virtual void Raise(int num, string cad)
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
            listeners[i].OnEventRaised(num, cad);
    }

    public virtual void RegisterListener(GameEventIntStringListener listener)
    { listeners.Add(listener); }


    public virtual void UnregisterListener(GameEventIntStringListener listener)
    { listeners.Remove(listener); }
}
