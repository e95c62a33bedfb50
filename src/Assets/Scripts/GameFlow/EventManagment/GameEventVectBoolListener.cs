/*
 * A component that subscribes to a GameEventVectBoolSO while enabled and forwards each raised
 * Vector3 and bool to a UnityEvent wired in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The concrete non-generic subclass with [System.Serializable] lets Unity show the two-argument
/// UnityEvent in the Inspector.
/// </summary>
[System.Serializable]
public class VectBoolEvent : UnityEvent<Vector3, bool> {
}

public class GameEventVectBoolListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventVectBoolSO Event;

    [Tooltip("Response to invoke when Event is raised.")]
    public VectBoolEvent Response;

    private void OnEnable() {
        // Event must be assigned before enabling, or this call throws a NullReferenceException.
        Event.RegisterListener(this);
    }

    private void OnDisable() {
        // Unregistering on disable stops the channel from calling into a disabled or destroyed
        // listener.
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(Vector3 vect, bool state) {
        Response.Invoke(vect, state);
    }
}
