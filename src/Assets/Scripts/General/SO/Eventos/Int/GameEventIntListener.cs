/*
 * While enabled, registers on the assigned GameEventIntSO and passes each raised int to Response;
 * unregisters when disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventIntListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num) => Response.Invoke(num);
}
