/*
 * Serializable UnityEvent<int, int, byte> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine.Events;
[Serializable] public class IntIntByteEvent: UnityEvent<int, int, byte> {}
