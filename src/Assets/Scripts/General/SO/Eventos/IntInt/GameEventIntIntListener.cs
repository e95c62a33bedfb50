/*
 * While enabled, registers on the assigned GameEventIntIntSO and forwards both raised ints, in
 * order, to Response; disabling unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventIntIntListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntIntSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntIntEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num1, int num2) => Response.Invoke(num1, num2);
}
