/*
 * A ScriptableObject asset holding one serialized int that every object referencing the asset
 * shares, with setters, add and subtract, unit steps and a getter.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SOInt", menuName = "SO/Int")]
public class SOInt : ScriptableObject
{

    #region Variables
    [SerializeField] private int Value;
        #endregion

    #region MetodosPublicos
    public void SetInt(int num)
    {
        Value = num;
    }
    public void Subtract(int num)
    {
        // No bounds are enforced by any of these methods, so the value can go below zero.
        Value -= num;
    }
    public void Add(int num)
    {
        Value += num;
    }
    public void IncrementInt()
    {
        this.Value++;
    }
    public void ReduceInt()
    {
        this.Value--;
    }


    public int GetInt()
    {
        return Value;
    }
    #endregion

    
}
