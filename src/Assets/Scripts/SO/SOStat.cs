/*
 * A ScriptableObject stat whose current value is capped at maxAmount and floored at zero.
 * IncreasAmount sets maxReached when it clamps, and both reduce methods set ceroReached at zero.
 * ReduceAmount subtracts defenseAmount first, while DirectReduceAmount ignores it. These methods
 * only set the two flags and none of them clears them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SOStat",menuName = "SO/Stat")]
public class SOStat : ScriptableObject
{
    #region Variables
    [SerializeField] public float maxAmount;
    [SerializeField] public float currentAmount;
    [SerializeField] public float defenseAmount;
    [SerializeField] public string StatName;
    [SerializeField] public bool maxReached;
    [SerializeField] public bool ceroReached;
    #endregion

    #region Methods
    public void IncreasAmount(float Amount)
    {
        // The clamp applies only when the sum is strictly greater than the cap: current 8, max 10,
        // Amount 5 clamps to 10 and sets maxReached, but Amount 2 reaches exactly 10 without
        // setting it.
        if ((currentAmount + Amount) > maxAmount)
        {
            currentAmount = maxAmount;
            Reached();
        } 
        else{
            currentAmount += Amount;
        }

    }
    private void Reached()
    {
        maxReached = true;
    }
    private void Exausted()
    {
        ceroReached = true;
    }
    public void ReduceAmount(float amount)
    {
        // Defense is subtracted first and the result floored at 0: amount 5 with defense 3 removes
        // 2, while defense 7 removes nothing.
        amount = Mathf.Max(0, amount - defenseAmount);
        currentAmount -= amount;
        if (currentAmount <= 0)
        {
            currentAmount = 0;
            Exausted();
        }
    }
    public void DirectReduceAmount(float amount)
    {
        // Same as ReduceAmount, except that defenseAmount is not applied.
        currentAmount -= amount;
        if (currentAmount <= 0)
        {
            currentAmount = 0;
            Exausted();
        }
    }
    #endregion
}
