/*
 * While enabled, registers on the assigned GameEventVectBoolByteSO and forwards each raised
 * Vector3, bool and byte to Response; disabling unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventVectBoolByteListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventVectBoolByteSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public VectBoolByteEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(Vector3 vect, bool state, byte b) => Response.Invoke(vect, state, b);
}
