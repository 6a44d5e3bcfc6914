/*
 * Runs a bow-shooting scene. Init builds a reusable, paused arrow-loading sequence and the
 * per-bird state, Open replays the sequence, and Update keeps each free bird hopping to random
 * spots. Btn_Shot aims the bow and arrow at the tap point and flies the arrow there; ChargeShotOn
 * then knocks down any roaming bird close enough and later resets it off to the left. The shot
 * trigger is switched off during a shot and switched back on only when the loading sequence
 * completes, so one shot cannot start while another is running.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission16 : MissionBase
{
    public Image m_ShotTrigger;
    public Image[] m_ShotArraws;

    public RectTransform m_BgTrans;
    public RectTransform[] m_BirdTrans;
    public RectTransform m_BowTrans;
    public RectTransform m_ArrawTrans;
    private RectTransform m_ShotAreaTrans;
    private Sequence m_SetArrowTweener;
    
    /// <summary>
    /// One entry per bird, using the same index as m_BirdTrans and m_ShotArraws: whether the bird
    /// may roam and be hit, and the seconds left until its next hop.
    /// </summary>
    private bool[] m_IsBirdMove;
    private float[] m_SleepTimer;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        m_manager = Manager;
        m_MissionName = Name;

        m_ShotAreaTrans = m_ShotTrigger.rectTransform;
        // SetAutoKill(false) keeps the sequence alive so Open and every shot can Restart it.
        // OnPlay resets the arrow's scale and rotation before it runs.
        m_SetArrowTweener = DOTween.Sequence().Append(m_ArrawTrans.DOAnchorPosY(-385, 0.5f)).Append(m_ArrawTrans.DORotate(new Vector3(70, 0, -85), 0.5f)).Insert(0.5f, m_ArrawTrans.DOAnchorPos(new Vector2(-15, -145), 0.5f)).Append(m_ArrawTrans.DOAnchorPos(new Vector2(0, -240), 0.5f)).SetAutoKill(false).OnComplete(() =>
        {
            m_ShotTrigger.raycastTarget = true;
        }).OnPlay(() =>
        {
            m_ArrawTrans.localScale = Vector3.one;
            m_ArrawTrans.rotation = Quaternion.Euler(0, 0, -90f);
        }).Pause();

        m_IsBirdMove = new bool[m_BirdTrans.Length];
        m_SleepTimer = new float[m_BirdTrans.Length];

        for(int i=0; i<m_IsBirdMove.Length; i++)
        {
            m_IsBirdMove[i] = true;
        }
    }

    public override void Open()
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);

        m_SetArrowTweener.Restart(true, -1);
    }

    public void Btn_BackToStart()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        GameManager.Instance.BackToStart();
    }

    protected override void Update()
    {
        for (int i = 0; i < m_BirdTrans.Length; i++)
        {
            BirdMove(i);
        }
    }

    private void BirdMove(int index)
    {
        // A bird that was shot is skipped until its fall finishes. Any other bird waits out its
        // timer, then tweens to a random point with x from -547 to 546 and y from -115 to 284. It
        // gets an x scale of -1 when heading right, and then rests for 1 to 2 seconds.
        if (!m_IsBirdMove[index]) return;
        m_SleepTimer[index] -= Time.deltaTime;
        if (m_SleepTimer[index] > 0) return;

        int randX = Random.Range(-547, 547);
        int randY = Random.Range(-115, 285);
        if (randX > m_BirdTrans[index].anchoredPosition.x) m_BirdTrans[index].localScale = new Vector3(-1, 1f, 1f);
        else m_BirdTrans[index].localScale = new Vector3(1, 1f, 1f);
        m_BirdTrans[index].DOAnchorPos(new Vector2(randX, randY), Random.Range(0.5f, 1f));

        m_SleepTimer[index] = Random.Range(1f, 2f);

        SoundManager.Instance.PlayEffect(SoundName.effect_bird);
    }

    private void ChargeShotOn()
    {
        // The hit test uses a point 10 units above the arrow's anchored position and a 20-unit
        // radius.
        Vector2 arrowTipPos = m_ArrawTrans.anchoredPosition + new Vector2(0, 10);
        for(int i=0; i<m_BirdTrans.Length; i++)
        {
            if (!m_IsBirdMove[i]) continue;
            if(Vector2.Distance(arrowTipPos, m_BirdTrans[i].anchoredPosition) < 20)
            {
                m_IsBirdMove[i] = false;
                m_BirdTrans[i].DOKill();
                m_ShotArraws[i].Visiable();

                // Copies i so each nested callback keeps its own bird index.
                int index = i;
                m_BirdTrans[index].DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() => {
                    m_BirdTrans[index].DORotate(new Vector3(0, 0, -360), 2, RotateMode.FastBeyond360);
                    m_BirdTrans[index].DOAnchorPosY(-400, 1f).OnComplete(() => {
                        m_BirdTrans[index].DOKill();
                        m_BirdTrans[index].rotation = Quaternion.identity;
                        m_BirdTrans[index].anchoredPosition = new Vector2(-750f, 0);
                        m_ShotArraws[index].InVisiable();

                        // Only after the bird is moved out to x -750 can it roam and be hit again.
                        m_IsBirdMove[index] = true;
                    });
                });
            }
        }
    }

    public void Btn_Shot()
    {
        Vector2 localPos;
        // Only taps that fall inside the shot area's rectangle fire a shot.
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ShotAreaTrans, Input.mousePosition, Camera.main, out localPos))
        {
            m_ShotTrigger.raycastTarget = false;

            SoundManager.Instance.PlayEffect(SoundName.effect_bowshot);
            // The aim angles scale linearly with the tap offset. Example: a tap at local (70, 40)
            // becomes y 100, which gives the bow a z angle of -1 and the arrow angles (65, 0,
            // -94).
            localPos.y += 60;
            Vector3 bowAngle = new Vector3(0, 0, -localPos.x / 70);
            Vector3 arrowAngle = new Vector3(-localPos.y / 20 + 70, 0, -localPos.x / 17.5f - 90);
            m_BowTrans.DORotate(bowAngle, 0.1f);
            m_ArrawTrans.DORotate(arrowAngle, 0.1f).OnComplete(() => {
                m_ArrawTrans.DOScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f);
                m_ArrawTrans.DORotate(new Vector3(85,0,-89f), 0.2f);
                m_ArrawTrans.DOAnchorPos(localPos, 0.2f).OnComplete(() =>
                {
                    ChargeShotOn();

                    m_SetArrowTweener.Restart(true, -1);
                });
            });
        }
    }
}
