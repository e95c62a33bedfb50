/*
 * Serializable UnityEvent<int, bool, byte> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine.Events;
[Serializable] public class IntBoolByteEvent: UnityEvent<int, bool, byte> {}
