/*
 * Registers on the assigned GameEventSO while enabled and unregisters when disabled, so only
 * active objects run Response when the event is raised.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class GameEventListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public UnityEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised() => Response.Invoke();
}
