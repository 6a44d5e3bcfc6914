/*
 * A rainy scene mission with a fading light and ripple images on looping tweens. It also holds
 * table and bedroom story hooks. Init builds the light tween and one ripple sequence per wave
 * image, all paused and kept alive, and Open and Close restart or pause them. The table methods
 * remove a key item from the bag once both tables of a pair are open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static StringManager;

public class Mission6 : MissionBase
{
    public Image m_LightImage;
    public Image[] m_WaveImages;

    /// <summary>
    /// One sequence per wave image, at the same index; Open and Close drive them by index.
    /// </summary>
    private Sequence[] m_WaveTweeners;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        m_LightImage.DOFade(0.3f, 5).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();

        m_WaveTweeners = new Sequence[m_WaveImages.Length];
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            // Each ripple grows to scale 2 over 0.5 s and fades out from 0.25 to 0.5 s. It then
            // waits 3 to 9 s, since the int overload of Random.Range excludes its maximum, after a
            // 0 to 2 s start delay. The values are drawn once at Init, so each image keeps the
            // same rhythm every visit.
            m_WaveTweeners[i] =
                DOTween.Sequence()
                .Append(m_WaveImages[i].rectTransform.DOScale(new Vector3(2, 2, 2), 0.5f))
                .Insert(0.25f, m_WaveImages[i].DOFade(0, 0.25f))
                .AppendInterval(Random.Range(3, 10))
                .SetDelay(Random.Range(0, 3))
                .SetLoops(-1)
                .SetAutoKill(false)
                .Pause();
        }
    }

    public override void Open()
    {
        base.Open();

        // Unlike the waves, which resume where they were paused, the light tween restarts from its
        // start values on each Open.
        m_LightImage.DORestart();
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].PlayForward();
        }
        SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        SoundManager.Instance.PlayRain();
    }

    public override void Close()
    {
        base.Close();

        m_LightImage.DOPause();
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].Pause();
        }
    }

    public override void ChargeChat()
    {
        // 购物单
        if (m_Chat.StartChat("11"))
        {
            return;
        }

        // Chat 25 is only reached after the map operation is saved and chat 11 did not start.
        if (!GameDataManager.Instance.GetOpreationData("GetM11Map")) return;

        if (m_Chat.StartChat("25"))
        {
            return;
        }
    }

    public void OpenM6LeftTable()
    {
        // 右侧桌子上的钥匙看过了
        if (GameDataManager.Instance.GetOpreationData("OpenM6RightTable"))
        {
            // The key is removed only once the other table of the pair has its operation saved, so
            // the two tables together use it up. The same pairing applies to M6Key2 below.
            WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M6Key");
        }
    }

    public void OpenM6RightTable()
    {
        if (GameDataManager.Instance.GetOpreationData("OpenM6LeftTable"))
        {
            WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M6Key");
        }
    }

    public void OpenM6LeftTable2()
    {
        // 右侧桌子上的钥匙看过了
        if (GameDataManager.Instance.GetOpreationData("OpenM6RightTable2"))
        {
            WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M6Key2");
        }
    }

    public void OpenM6RightTable2()
    {
        if (GameDataManager.Instance.GetOpreationData("OpenM6LeftTable2"))
        {
            WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M6Key2");
        }
    }

    public void Btn_EnterBedRoom()
    {
        // 该进入密室了
        m_Chat.StartChat("12");
        // The purchase info is saved only when chat 12 finishes, not when it starts.
        m_Chat.SetFinishCallBack(() =>
        {
            GameDataManager.Instance.SavePurchaseInfo("UnLockXXYDemon");
        });
    }
}
