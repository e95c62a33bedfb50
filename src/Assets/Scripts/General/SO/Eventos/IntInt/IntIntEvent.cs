/*
 * Serializable UnityEvent<int, int> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine.Events;
[Serializable] public class IntIntEvent: UnityEvent<int, int> {}
