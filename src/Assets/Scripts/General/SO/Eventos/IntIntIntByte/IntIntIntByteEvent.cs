/*
 * Serializable UnityEvent<int, int, int, byte> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine.Events;
[Serializable] public class IntIntIntByteEvent: UnityEvent<int, int, int, byte> {}
