/*
 * A ScriptableObject quest flag pairing an int item id with a bool activation state, which can be
 * set one field at a time, set together, copied from another QuestFlagSO or read back.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QF_",menuName = "SO/Flag/QuestItem",order = 1)]
public class QuestFlagSO : ScriptableObject
{

    #region Variables
    [SerializeField] private int itemId;
    [SerializeField] private bool isActivate;
    #endregion

    #region MetodosPublicos
    public void Activate()
    {
        // This toggles the state instead of setting it to true, so two calls restore the original
        // value.
        this.isActivate = !this.isActivate;
    }

    public void SetIsActivate(bool value)
    {
        this.isActivate = value;
    }
    public void SetItemId(int value)
    {
        this.itemId = value;      
    }
    public void SetQuestFlagObject(QuestFlagSO value)
    {
        // Both fields are copied from the other asset; a null argument throws here.
        this.isActivate = value.isActivate;
        this.itemId = value.itemId;
    }
    public void SetQuestFlag(int key, bool isactivated)
    {
        itemId = key;
        isActivate = isactivated;
    }

    public bool GetCondition()
    {
        return isActivate;
    }

    public int GetId()
    {
        return itemId;
    }

    public QuestFlagSO GetQuestFlag()
    {
        // Returns this same instance, not a copy.
        return this;
    }
    #endregion
}
