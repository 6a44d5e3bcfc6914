/*
 * Runs a door lock that needs two mask items. CloseInit reads each mask's saved flag and shows the
 * placed masks both here and on Mission9's door. Btn_SetMask consumes the matching selected item
 * and records it. Once both masks are placed, it saves the lock's operation and sets m_IsOver
 * after the show tween. Close calls Mission9.OpenDoor when both masks are in place.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pop9_DoorLock : LockBase
{
    public Image[] m_MaskImages;
    public Mission9 m_Mission;
    Window_Bag m_Bag;
    /// <summary>
    /// Index i links the item name, m_MaskImages[i], the door mask image and m_Values[i].
    /// </summary>
    string[] m_ItemNames = new string[] { "M7LeftMask", "M6RightMask" };
    bool[] m_Values = new bool[2];

    public override void Open()
    {
        base.Open();
        SoundManager.Instance.PlayEffect(SoundName.effect_ghost);
    }

    protected override void OpenInit()
    {
        base.OpenInit();
        m_Mission.m_DoorCloseTrigger.gameObject.SetActive(false);
    }

    protected override void CloseInit()
    {
        base.CloseInit();
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        // The flag key is "Set" followed by the item name, the same key Btn_SetMask writes.
        m_Values[0] = GameDataManager.Instance.GetOpreationData("Set" + m_ItemNames[0]);
        m_Values[1] = GameDataManager.Instance.GetOpreationData("Set" + m_ItemNames[1]);
        if (m_Values[0])
        {
            m_MaskImages[0].Visiable();
            m_Mission.m_DoorMaskImages[0].Visiable();
        }

        if (m_Values[1])
        {
            m_MaskImages[1].Visiable();
            m_Mission.m_DoorMaskImages[1].Visiable();
        }
    }

    public override void Close()
    {
        base.Close();
        // This is checked on every close, so OpenDoor runs on each close once both masks are set.
        if (m_Values[0] && m_Values[1])
        {
            m_Mission.OpenDoor();
        }
    }

    public void Btn_SetMask(int index)
    {
        if (m_Bag.IsSelect(m_ItemNames[index]))
        {
            m_Bag.UseItem(true);
            GameDataManager.Instance.SaveMissionData("Set"+m_ItemNames[index],1);
            m_Values[index] = true;
            m_Mission.m_DoorMaskImages[index].Visiable();
            Tweener temp = m_MaskImages[index].Show();
            if (m_Values[0] && m_Values[1])
            {
                // The door trigger is disabled at once, but m_IsOver waits for the mask's show
                // tween to finish.
                GameDataManager.Instance.SaveMissionData(m_OpreationName, 1);
                m_Mission.m_DoorCloseTrigger.raycastTarget = false;
                temp.OnComplete(() =>
                {
                    m_IsOver = true;
                });
            }
        }
        else
        {
            // A missing or wrong item shows floating text "2043".
            WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2043");
        }
    }
}
