/*
 * A ScriptableObject asset wrapping one serialized float that other code can set, increase,
 * decrease and read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SOFloat", menuName = "SO/Float")]
public class SOFloat : ScriptableObject
{
    [SerializeField] private float Value;
    #region MetodosPublicos
    public void SetFloat(float num)
    {
        Value = num;
    }
    public void Subtract(float num)
    {
        // No bounds are enforced, so the value can go below zero.
        Value -= num;
    }
    public void Add(float num)
    {
        Value += num;
    }
    public float GetFloat()
    {
        return Value;
    }
    #endregion

}
