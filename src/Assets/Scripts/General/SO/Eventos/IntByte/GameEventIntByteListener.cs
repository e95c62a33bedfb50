/*
 * While enabled, registers on the assigned GameEventIntByteSO and forwards each raised int and
 * byte to Response; disabling unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventIntByteListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntByteSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntByteEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num1, byte _event) => Response.Invoke(num1, _event);
}
