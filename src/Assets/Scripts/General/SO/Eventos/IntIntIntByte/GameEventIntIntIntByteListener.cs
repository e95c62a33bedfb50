/*
 * While enabled, registers on the assigned GameEventIntIntIntByteSO and forwards the three ints
 * and the byte of each raise, in the same order, to Response; disabling unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventIntIntIntByteListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntIntIntByteSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntIntIntByteEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num1, int num2, int num3, byte _event) => Response.Invoke(num1, num2, num3, _event);
}
