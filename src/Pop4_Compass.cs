/*
 * A four-slot colour lock on a compass. Each click moves one slot through red, green, blue and
 * yellow. When the slot indices read as m_Key, the solution is saved, M8StringTip is removed from
 * the bag and the closed parts are hidden. After the compass cover's hide finishes, each pointer
 * turns to its direction. Init shows the solved state at once if it was saved earlier.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop4_Compass : PopBase
{
    public Image[] m_CloseImages; //转之前是关闭的
    public Image[] m_ColorImages;
    public Image[] m_FontImages;
    public Image[] m_EffectImages;

    public Image m_CompassCloseImage;

    public RectTransform[] m_PointerTrans;

    private Color[] m_Colors = new Color[] { Color.red, Color.green, Color.blue, Color.yellow };
    private string m_Key = "3021";
    private int[] m_MyKey = new int[4];
    /// <summary>
    /// Angle for each pointer, added to its current rotation both in Init and in the solved
    /// animation, so both paths end at the same pose.
    /// </summary>
    private Vector3[] m_PointerDirections = new Vector3[] { new Vector3( 0, 0, -75 ), new Vector3( 0, 0, -210), new Vector3(0, 0, -345), new Vector3( 0, 0, -165) };

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        if (GameDataManager.Instance.GetOpreationData("OpenM4Compass"))
        {
            // The arrays are indexed together, so each needs at least as many entries as
            // m_CloseImages.
            for (int i = 0; i < m_CloseImages.Length; ++i)
            {
                m_CloseImages[i].InVisiable(false);
                m_ColorImages[i].InVisiable();
                m_FontImages[i].InVisiable();
                m_PointerTrans[i].Rotate(m_PointerDirections[i]);
                m_EffectImages[i].Visiable();
            }
            m_CompassCloseImage.InVisiable();
        }
    }

    public void Btn_ColorClick(int index)
    {
        // Increments, then wraps, so 3 becomes 4 and then 0, back to red. All slots start at 0, so
        // the key begins as "0000". Reaching "3021" takes three clicks on slot 0, none on slot 1,
        // two on slot 2 and one on slot 3.
        m_MyKey[index] = (++m_MyKey[index]) % 4;
        m_ColorImages[index].color = m_Colors[m_MyKey[index]];
        string myKey = string.Empty;
        for (int i = 0; i < m_MyKey.Length; ++i)
        {
            myKey += m_MyKey[i];
        }
        if (m_Key.Equals(myKey))
        {
            GameDataManager.Instance.SaveOperationData("OpenM4Compass");
            WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M8StringTip");
            for (int i = 0; i < m_CloseImages.Length; ++i)
            {
                m_CloseImages[i].Hide(false);
                m_ColorImages[i].Hide();
                m_FontImages[i].Hide();
            }
            // Hide returns a tween here, so the pointers only start turning once the cover has
            // gone.
            m_CompassCloseImage.Hide().OnComplete(() =>
            {
                for(int i=0;i< m_PointerTrans.Length;++i)
                {
                    m_PointerTrans[i].DORotate(m_PointerDirections[i], 1, RotateMode.LocalAxisAdd);
                    m_EffectImages[i].Show();
                }
            });
        }
    }
}
