/*
 * A ScriptableObject cooldown timer: SetTimeStamp stores the game time at which the cooldown ends,
 * and CheckTime reports whether that moment has passed.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "SOCooldown", menuName = "SO/Cooldown")]

public class SOCooldown : ScriptableObject
{
    #region Varibales
    [SerializeField] private float CooldownTime;
    [SerializeField] private float TimeStamp;
    #endregion
    
    #region MetodosPublicos

    public void Initialize()
    {
        // With the timestamp at 0, CheckTime returns true as soon as Time.time exceeds 0.
        TimeStamp = 0;
    }
    public void SetTimeStamp()
    {
        TimeStamp = Time.time + CooldownTime;
    }
    public float GetTimeStamp()
    {
        return TimeStamp;
    }
    public float GetCooldownTime()
    {
        return CooldownTime;
    }
    public bool CheckTime()
    {
        // The comparison is strict: with CooldownTime 2 set at Time.time 5, TimeStamp is 7, so
        // this returns true only after 7.
        if (Time.time > TimeStamp)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion
}
