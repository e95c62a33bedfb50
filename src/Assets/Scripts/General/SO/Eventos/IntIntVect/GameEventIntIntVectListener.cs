/*
 * While enabled, registers on the assigned GameEventIntIntVectSO and forwards two ints and a
 * Vector3 from each raise to Response; disabling unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventIntIntVectListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntIntVectSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntIntVectEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num1, int num2, Vector3 vect) => Response.Invoke(num1, num2, vect);
}
