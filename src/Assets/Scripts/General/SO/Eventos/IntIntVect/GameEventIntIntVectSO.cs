/*
 * Event asset carrying two ints and a Vector3: Raise calls each listener from the end of the list
 * back, so one may unregister itself during its response without shifting the ones still to run.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "SO/Events/EventIntIntVect")]
public class GameEventIntIntVectSO : ScriptableObject {
    private List<GameEventIntIntVectListener> listeners = new List<GameEventIntIntVectListener>();

    public virtual void Raise(int num1, int num2, Vector3 vect){
        for(int i = listeners.Count -1; i >= 0; i--)
            listeners[i].OnEventRaised(num1, num2, vect);
    }

    public virtual void RegisterListener(GameEventIntIntVectListener listener) { listeners.Add(listener); }

    
    public virtual void UnregisterListener(GameEventIntIntVectListener listener) { listeners.Remove(listener); }
}
