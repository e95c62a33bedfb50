/*
 * Serializable UnityEvent<int, byte> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine.Events;
[Serializable] public class IntByteEvent: UnityEvent<int, byte> {}
