/*
 * Serializable UnityEvent<int, int, Vector3> subclass so the inspector can show and save it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
[Serializable] public class IntIntVectEvent: UnityEvent<int, int, Vector3> {}
