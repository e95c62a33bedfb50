/*
 * Serializable UnityEvent<int, string> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine.Events;
[Serializable] public class IntStringEvent: UnityEvent<int, string> {}
