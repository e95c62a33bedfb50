using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Broadcasts a position, a flag and a byte to every listener registered while the asset is loaded.
/// </summary>
[CreateAssetMenu(menuName = "SO/Events/EventVectBoolByte")]
public class GameEventVectBoolByteSO : ScriptableObject {

    #region Methods

    public virtual void Raise(Vector3 vect, bool state, byte b) {
        // Walks backwards so a listener that unregisters itself during its callback does not make
        // the loop skip the next one.
        for (int i = this.listeners.Count - 1; i >= 0; i--) {
            listeners[i].OnEventRaised(vect, state, b);
        }
    }

    /// method to register a listener.
    /// <param name="listener">listener that wants to listen the event.</param>
    public virtual void RegisterListener(GameEventVectBoolByteListener listener) {
        // A listener added twice is called twice per raise.
        listeners.Add(listener);
    }
    /// method to unregister a no longer available listener.
    /// <param name="listener">listener that no longer wants to listen the event.</param>
    public virtual void UnregisterListener(GameEventVectBoolByteListener listener) {
        // Remove drops only the first occurrence.
        listeners.Remove(listener);
    }

    #endregion

    #region Variables

    /// list of registered listeners to listen the event.
    private readonly List<GameEventVectBoolByteListener> listeners = new List<GameEventVectBoolByteListener>();

    #endregion
}
