/*
 * A ScriptableObject slot that holds a Transform reference, which can be set at runtime and read
 * by any object that points at the same asset.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "SOTransform", menuName = "SO/Transform")]
public class SOTransform : ScriptableObject
{
    [SerializeField] public Transform Value;
    public Transform GetTransform()
    {
        return Value;
    }
    public void SetTransform(Transform tf)
    {
        Value = tf;
    }
}
