/*
 * Runs a drawer-order lock. Each click appends the drawer index to m_MyKey and briefly shows that
 * drawer open. Triggers are disabled until the short animation ends, so clicks cannot overlap.
 * When the entered sequence reaches the key's length, a match saves "OpenM6Table", removes
 * "M1YuZong" from the bag and reveals drawers 3 and 4 with their items. A mismatch flashes every
 * drawer and clears the input. Init restores the solved state from the saved flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pop6_Table : PopBase
{
    public Image[] m_TableImages;

    public Image[] m_TableTriggers;

    public Image[] m_ItemImages;

    private string m_Key = "50127";

    private string m_MyKey;

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        // Once solved, triggers stay off and the opened drawers and items are shown straight away
        // each time this panel is opened.
        if (GameDataManager.Instance.GetOpreationData("OpenM6Table"))
        {
            for (int i = 0; i < m_TableTriggers.Length; i++)
            {
                m_TableTriggers[i].raycastTarget = false;
            }

            m_TableImages[3].Visiable();
            m_TableImages[4].Visiable();
            for (int i = 0; i < m_ItemImages.Length; i++)
            {
                m_ItemImages[i].Visiable(true);
            }
        }
    }

    /// <summary>
    /// 抽屉点击事件
    /// </summary>
    /// <param name="index"></param>
    public void Btn_TableClick(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_opendraw);
        for (int i = 0; i < m_TableTriggers.Length; i++)
        {
            m_TableTriggers[i].raycastTarget = false;
        }
        // m_MyKey starts null, and string concatenation treats null as empty. For example,
        // clicking drawers 1 then 3 builds "13".
        m_MyKey += index;
        // The check runs only once as many digits as m_Key has are entered. For example, clicks
        // 1,2,3,4,5 give "12345", which fails and resets.
        if (m_MyKey.Length >= m_Key.Length)
        {
            if (m_MyKey == m_Key)
            {
                m_TableImages[index].Visiable();

                // The drawer opens for 0.1 seconds, closes, and after another 0.1 seconds the
                // solved state is saved and shown. Triggers are never re-enabled on this path.
                CoroutineManager.Instance.DelayStart(0.1f, () =>
                {

                    m_TableImages[index].InVisiable();

                    CoroutineManager.Instance.DelayStart(0.1f, () =>
                     {
                         GameDataManager.Instance.SaveOperationData("OpenM6Table");
                         WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M1YuZong");
                         SoundManager.Instance.PlayEffect(SoundName.effect_opendraw);
                         m_TableImages[3].Visiable();
                         m_TableImages[4].Visiable();
                         for (int i = 0; i < m_ItemImages.Length; i++)
                         {
                             m_ItemImages[i].Visiable(true);
                         }

                     });
                });

            }
            else
            {
                for (int i = 0; i < m_TableImages.Length; i++)
                {
                    m_TableImages[i].Visiable();
                }
                CoroutineManager.Instance.DelayStart(0.1f, () =>
                {
                    // This loop indexes m_TableImages by trigger index, so there must be at least
                    // as many table images as triggers.
                    for (int j = 0; j < m_TableTriggers.Length; j++)
                    {
                        m_TableTriggers[j].raycastTarget = true;
                        m_TableImages[j].InVisiable();
                    }
                    m_MyKey = string.Empty;
                });
                // The floating text with id "2066" is shown at once. The reset to empty input and
                // live triggers follows 0.1 seconds later.
                WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2066");
            }
        }
        else
        {
            m_TableImages[index].Visiable();

            CoroutineManager.Instance.DelayStart(0.1f, () =>
            {
                m_TableImages[index].InVisiable();
                for (int j = 0; j < m_TableTriggers.Length; j++)
                {
                    m_TableTriggers[j].raycastTarget = true;
                }
            });
        }



    }

}
