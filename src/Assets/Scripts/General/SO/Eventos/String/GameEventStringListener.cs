/*
 * While enabled, registers on the assigned GameEventStringSO and hands each raised string to
 * Response; disabling unregisters it, so inactive objects miss raises.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventStringListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventStringSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public StringEvent Response;
    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);
    public void OnEventRaised(string cad) => Response.Invoke(cad);
}
