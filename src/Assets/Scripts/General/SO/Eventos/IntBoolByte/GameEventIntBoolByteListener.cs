/*
 * While enabled, registers on the assigned GameEventIntBoolByteSO and forwards each raised int,
 * bool and byte unchanged to Response; unregisters when disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventIntBoolByteListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntBoolByteSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntBoolByteEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num1, bool state, byte _event) => Response.Invoke(num1, state, _event);
}
