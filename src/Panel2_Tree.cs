/*
 * Runs a bow-and-arrow minigame for shooting a bird. Init builds a reusable arrow-nocking sequence
 * and restores the bow and bird from saved flags, while Update moves the bird in random hops until
 * it is hit. Btn_SetBow places the bow from the bag and starts the nock; Btn_Shot aims the arrow
 * at the tapped point and flies it there; ChargeShotOn then either drops the bird or nocks again.
 * The shot trigger takes raycasts only after a nock completes, so each shot needs a full nock
 * first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Panel2_Tree : PanelBase {
   
    public Image m_BowImage;
    public Image m_HandImage;
    public Image m_ArrawImage;

    public Image m_SetBowTrigger;

    public Image m_ShotTrigger;

    public Image m_BirdImage;

    public RectTransform m_BirdTrans;

    public RectTransform m_ArrawTrans;

    private RectTransform m_ShotAreaTrans;

    /// <summary>
    /// Set once the bow is placed, either from the saved flag or from the bag; Btn_Shot ignores
    /// taps until then.
    /// </summary>
    private bool m_SetBow;

    /// <summary>
    /// Once true, Update stops moving the bird for good.
    /// </summary>
    private bool m_ShotBird;

    private float m_SleepTimer;

    private Window_Bag m_Bag;

    private Sequence m_SetArrowTweener;

    public override void Init()
    {
        base.Init();

        // Nock sequence, 1.5 s in total: the arrow drops to y -385, then rotates to (70, 0, -85)
        // while the move inserted at 0.5 s carries it to (-15, -145), then it settles at (0,
        // -240). OnPlay resets the scale and rotation left over from a shot, and OnComplete
        // re-enables the shot trigger.
        m_SetArrowTweener = DOTween.Sequence()
            .Append(m_ArrawTrans.DOAnchorPosY(-385, 0.5f, false)).Append(m_ArrawTrans.DORotate(new Vector3(70,0,-85), 0.5f))
            .Insert(0.5f,m_ArrawTrans.DOAnchorPos(new Vector2(-15,-145),0.5f,false)).Append(m_ArrawTrans.DOAnchorPos(new Vector2(0,-240),0.5f))
            .SetAutoKill(false).OnComplete(delegate
            {
                m_ShotTrigger.raycastTarget = true;
            }).OnPlay(delegate
            {
                m_ArrawTrans.localScale = Vector3.one;
                m_ArrawTrans.rotation = Quaternion.Euler(0, 0, -90);
            }).Pause();
        m_ShotAreaTrans = m_ShotTrigger.rectTransform;
        // Restores saved progress: a placed but unused bow shows again with a fresh nock, while an
        // already-shot bird swaps to the fallen image and freezes.
        if (GameDataManager.Instance.GetOpreationData(OpreationName.SetM2Bow))
        {
            m_SetBowTrigger.raycastTarget = false;
            m_SetBow = true;
            if (!GameDataManager.Instance.GetOpreationData(OpreationName.ShotM2Bird))
            {
                m_BowImage.Visiable();
                m_HandImage.Visiable();
                m_ArrawImage.Visiable();
                m_SetArrowTweener.Restart(true);
            }
            else
            {
                m_BirdTrans.GetComponent<Image>().InVisiable();
                m_BirdImage.Visiable(true);
                m_ShotBird = true;
            }
           
        }
        else
        {
            // The bag is fetched only here, when the bow still needs placing; otherwise the
            // set-bow trigger has its raycasts turned off.
            m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        }
    }

    private void Update()
    {
        if (m_ShotBird)
        {
            return;
        }
        BirdMove();
    }

    void BirdMove()
    {
        // Hops happen only when the countdown runs out. The target x is -350 to 349 and y is 0 to
        // 199, the move lasts 0.5 to 1 s, and the next hop waits 1 to 2 s.
        m_SleepTimer -= Time.deltaTime;
        if (m_SleepTimer>0)
        {
            return;
        }
        int MoveX = Random.Range(-350, 350);
        int MoveY = Random.Range(0, 200);

        // Mirrors the bird horizontally whenever the new target lies to the right of its current
        // position.
        if (MoveX> m_BirdTrans.anchoredPosition.x)
        {
            m_BirdTrans.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            m_BirdTrans.localScale = new Vector3(1, 1,1);
        }

        m_BirdTrans.DOAnchorPos(new Vector2(MoveX, MoveY), Random.Range(0.5f, 1)); 
        m_SleepTimer = Random.Range(1f, 2f);

        SoundManager.Instance. PlayEffect(SoundName.effect_bird);
    }

    private void ChargeShotOn()
    {
        // A hit means the arrow's final anchored position is under 15 units from the bird's.
        // Killing the bird's tween and parenting the arrow to it lets the arrow fall with the
        // bird; a miss simply nocks again.
        if (Vector3.Distance(m_ArrawTrans.anchoredPosition, m_BirdTrans.anchoredPosition) < 15f)
        {
            GameDataManager.Instance.SaveOperationData(OpreationName.ShotM2Bird);
            m_HandImage.Hide();
            m_BowImage.Hide();
            m_BirdTrans.DOKill();
            m_ShotBird = true;
           m_ArrawTrans.SetParent(m_BirdTrans);
            // The scale pulse grows to 1.5 and back (two 0.1 s yoyo loops), then the bird drops to
            // y -360 over 1 s and spins a full turn over 2 s.
            m_BirdTrans.DOScale(new Vector3(1.5f,1.5f,1.5f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
            {
                m_BirdTrans.DOAnchorPosY(-360,1f);
                m_BirdTrans.DORotate(new Vector3(0, 0, -360),2,RotateMode.FastBeyond360);
                m_BirdImage.Show(true);
               
            });
           
        }
        else
        {
            m_SetArrowTweener.Restart(true);
        }
    }

    #region »¹”ÔÌÑ
    public void Btn_SetBow()
    {
        // Works only when the bow item is selected in the bag; the item is used up and the flag
        // saved before the bow, hand and arrow appear.
        if (m_Bag.IsSelect(ItemName.M6Bow))
        {
            m_Bag.UseItem(true);
            GameDataManager.Instance.SaveOperationData(OpreationName.SetM2Bow);
            GameDataManager.Instance. SavePurchaseInfo(OpreationName.SetM2Bow);
            m_SetBowTrigger.raycastTarget = false;
            m_SetBow = true;
            m_BowImage.Show();
            m_HandImage.Show();
            m_ArrawImage.Show();
        
            m_SetArrowTweener.Restart(true);
        }
    }

    public void Btn_Shot()
    {
        if (m_SetBow)
        {
            // Converts the tap into the shot area's local space and does nothing if that fails.
            // The trigger is switched off so that only one shot flies per nock.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ShotAreaTrans, Input.mousePosition, Camera.main, out Vector2 localPoint))
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_bowshot);
                m_ShotTrigger.raycastTarget = false;
                // Example: a tap at local (140, 100) tilts the bow to z -2 and aims the arrow at
                // (65, 0, -98) before it shrinks to 0.2 and flies to that point in 0.2 s.
                Vector3 BowRot = new Vector3(0, 0, -localPoint.x / 70f);
                Vector3 ArrowRot = new Vector3(-localPoint.y / 20f + 70, 0, -localPoint.x / 17.5f - 90);
                m_BowImage.rectTransform.DORotate(BowRot, 0.1f);
                m_ArrawTrans.DORotate(ArrowRot, 0.1f).OnComplete(delegate
                {
                    m_ArrawTrans.DOScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f);
                    m_ArrawTrans.DORotate(new Vector3(85, 0, -89), 0.2f);
                    m_ArrawTrans.DOAnchorPos(localPoint, 0.2f).OnComplete(() => ChargeShotOn());
                });
              
            }

        }
    }
    #endregion
}
