/*
 * A ScriptableObject event channel: GameEventVectBoolListener components register themselves, and
 * Raise passes a Vector3 and a bool to each registered listener.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/EventVectBool")]
public class GameEventVectBoolSO : ScriptableObject {

    #region Methods

    public virtual void Raise(Vector3 vect, bool state) {
        // Iterating backwards means a listener that unregisters itself during its callback only
        // removes an entry already visited, so no listener is skipped.
        for (int i = this.listeners.Count - 1; i >= 0; i--) {
            listeners[i].OnEventRaised(vect, state);
        }
    }
    public virtual void RegisterListener(GameEventVectBoolListener listener) {
        // Duplicates are not rejected, so a listener registered twice is called twice per Raise.
        listeners.Add(listener);
    }
    public virtual void UnregisterListener(GameEventVectBoolListener listener) {
        // List.Remove drops only the first matching entry and does nothing if the listener is
        // absent.
        listeners.Remove(listener);
    }
    #endregion

    #region Variables
    private readonly List<GameEventVectBoolListener> listeners = new List<GameEventVectBoolListener>();
    #endregion
}
