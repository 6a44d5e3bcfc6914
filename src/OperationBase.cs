/*
 * A spot of a scene or pop-up that does one saved operation when tapped (its button calls
 * Btn_Operation). With the needed bag item selected, or when none is needed, the tap calls the
 * current mission's public method "Pre" + the operation name if there is one, saves the
 * operation, uses the item, then calls the mission's method of the operation's own name, as
 * UIDETB does on success. Once done it takes no more taps; Init restores that from the save.
 */
using UnityEngine;

public class OperationBase : MonoBehaviour
{
    /// <summary>
    /// The saved key, also the name of the mission method the operation calls.
    /// </summary>
    public string m_OperationName;

    /// <summary>
    /// The bag item that must be selected; empty when the tap needs none.
    /// </summary>
    public string m_NeedItemName;

    /// <summary>
    /// Whether the needed item is used up.
    /// </summary>
    public bool m_ItemDestroy = true;

    /// <summary>
    /// The saved value; 1 means done.
    /// </summary>
    internal int m_Value;

    public virtual void Init()
    {
        m_Value = GameDataManager.Instance.GetMissionData(m_OperationName);
    }

    public void Btn_Operation()
    {
        if (m_Value == 1)
        {
            return;
        }
        Window_Bag bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        bool needItem = !string.IsNullOrEmpty(m_NeedItemName);
        if (needItem && !bag.IsSelect(m_NeedItemName))
        {
            return;
        }
        CallMission("Pre" + m_OperationName);
        GameDataManager.Instance.SaveOperationData(m_OperationName);
        if (needItem)
        {
            bag.UseItem(m_ItemDestroy);
        }
        m_Value = 1;
        OperationDone();
        CallMission(m_OperationName);
    }

    /// <summary>
    /// Runs once the operation is saved, before the mission's method of the same name.
    /// </summary>
    protected virtual void OperationDone()
    {
    }

    private void CallMission(string methodName)
    {
        // Looks up a public method of that name on the current mission's runtime type and calls it
        // with no arguments when found.
        System.Reflection.MethodInfo method = MissionManager.Instance.m_MissionNow.GetType().GetMethod(methodName);
        if (method != null)
        {
            method.Invoke(MissionManager.Instance.m_MissionNow, null);
        }
    }
}
