/*
 * Serializable UnityEvent<Vector3, bool, byte> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
[Serializable] public class VectBoolByteEvent: UnityEvent<Vector3, bool, byte> {}
