/*
 * While enabled, registers on the assigned GameEventIntIntByteSO and forwards the two ints and the
 * byte of each raise to Response; disabling unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventIntIntByteListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntIntByteSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntIntByteEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num1, int num2, byte _event) => Response.Invoke(num1, num2, _event);
}
