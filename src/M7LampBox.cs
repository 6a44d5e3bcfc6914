/*
 * Runs a three-digit lamp lock and an optional gear slot. Each of the three buttons advances two
 * of the three digits, moves their sign markers, and opens the lock when the digits, joined into a
 * string, equal m_Key. CloseInit places the markers from the current digits. OpenInit shows the
 * opened state, while LockOpen also plays the door sound when the puzzle is solved. Placing the
 * gear is saved as an operation flag, so a reopened box shows the gear and the skip object again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//7号台灯盒子
public class M7LampBox : LockBase
{
    public Image m_GearImage;

    public Image m_SetGearImage;

    public Image[] m_ItemTriggers;

    public RectTransform[] m_SignTrans;

    public GameObject m_CloseGo;

    public GameObject m_OpenGo;

    public GameObject m_SkipGo;

    /// <summary>
    /// Digits stay in 0 to 4 because of the modulo 5 below. CloseInit reads one digit per sign, so
    /// m_SignTrans must not have more than three entries.
    /// </summary>
    private int[] m_MyKey = new int[] { 1, 1, 1 };

    private string m_Key = "444";

    public void Btn_ItemClick(int index)
    {
        m_ItemTriggers[index].rectTransform.DORotate(new Vector3(0, 0, -30), 0.1f, RotateMode.LocalAxisAdd);
        int Paper1, Paper2;
        // Button 0 turns digits 0 and 1, button 1 turns digits 0 and 2, and any other index turns
        // digits 1 and 2. For example, from {1,1,1} button 0 gives {2,2,1}.
        if (index == 0)
        {
            Paper1 = 0;
            Paper2 = 1;
        }
        else if (index == 1)
        {
            Paper1 = 0;
            Paper2 = 2;
        }
        else
        {
            Paper1 = 1;
            Paper2 = 2;
        }
        //Key
        m_MyKey[Paper1] = (m_MyKey[Paper1] + 1) % 5;
        m_MyKey[Paper2] = (m_MyKey[Paper2] + 1) % 5;
        // A marker's y position is -95.5 plus 22 per step. Digit 3 gives -29.5, and a digit of 4
        // wraps back to 0, returning the marker to -95.5.
        m_SignTrans[Paper1].DOAnchorPosY(-95.5f + 22 * m_MyKey[Paper1], 0.1f);
        Tweener t = m_SignTrans[Paper2].DOAnchorPosY(-95.5f + 22 * m_MyKey[Paper2], 0.1f);
        //Open
        string stringKey = string.Empty;
        for (int i = 0; i < m_MyKey.Length; i++)
        {
            stringKey += m_MyKey[i];
        }
        // On a match every button stops taking clicks. LockOpen waits until the second marker's
        // tween finishes, so the last move is seen first.
        if (stringKey.Equals(m_Key))
        {
            for (int i = 0; i < m_ItemTriggers.Length; i++)
            {
                m_ItemTriggers[i].raycastTarget = false;
            }

            t.OnComplete(() =>
            {
                LockOpen();
            });
        }
    }

    protected override void OpenInit()
    {
        base.OpenInit();
        m_CloseGo.SetActive(false);
        m_OpenGo.SetActive(true);
        m_SkipGo.SetActive(false);
    }

    protected override void CloseInit()
    {
        base.CloseInit();
        for (int i = 0; i < m_SignTrans.Length; i++)
        {
            m_SignTrans[i].anchoredPosition = new Vector2(m_SignTrans[i].anchoredPosition.x, -95.5f + 22 * m_MyKey[i]);
        }
        //如果已经有齿轮则不需要点击
        if (GameDataManager.Instance.GetOpreationData("SetM7Gear"))
        {
            m_SkipGo.SetActive(true);
            m_GearImage.Visiable(true);
            m_SetGearImage.raycastTarget = false;
        }
    }

    protected override void LockOpen()
    {
        base.LockOpen();
        m_CloseGo.SetActive(false);
        m_OpenGo.SetActive(true);
        m_SkipGo.SetActive(false);
        SoundManager.Instance.PlayEffect(SoundName.effect_opendoor);
    }

    public void Btn_SetM7Gear()
    {
        var t_bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        // This only works when the bag's current selection is "M6Gear". The item is used and the
        // flag is saved, so CloseInit can restore this state later. Otherwise a floating text with
        // id "2029" is shown.
        if (t_bag.IsSelect("M6Gear"))
        {
            GameDataManager.Instance.SaveOperationData("SetM7Gear");
            t_bag.UseItem(true);
            m_SetGearImage.raycastTarget = false;
            m_GearImage.Show(true);
            m_SkipGo.SetActive(true);
        }
        else
        {
            WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2029");
        }
    }

}
