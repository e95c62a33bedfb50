/*
 * While enabled, registers on the assigned GameEventIntStringSO and forwards each raised int and
 * string to Response; disabling unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;
public class GameEventIntStringListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEventIntStringSO Event;
    [Tooltip("Response to invoke when Event is raised.")]
    public IntStringEvent Response;

    private void OnEnable() => Event.RegisterListener(this);
    private void OnDisable() => Event.UnregisterListener(this);

    public void OnEventRaised(int num, string cad) => Response.Invoke(num, cad);
}
