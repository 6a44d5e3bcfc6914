/*
 * Runs a tree popup whose leaves can be swept away and then fall back over time. Leaves move
 * between two queues: m_Leaves holds the leaves on screen, and m_UnUsedLeaves holds swept leaves
 * waiting to return. ClearLeaves recycles every visible leaf and plays the broom slide. Leaves put
 * themselves into the waiting queue through AddUnUsedLeaves, and Update returns them one at a time
 * to a random point in the m_MinPos–m_MaxPos box.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Pop2_Tree : PopBase
{
    public Vector2 m_MaxPos;

    public Vector2 m_MinPos;

    public RectTransform m_LeavesTrans;

    public RectTransform m_BroomTrans;

    public GameObject[] m_LeavesPrefab;

    private Queue<ItemLeaves> m_Leaves;

    private Queue<ItemLeaves> m_UnUsedLeaves;

    private Window_Bag m_Bag;

    private float timer;

    private float soundTimer;

    private float cd;

    private Tweener m_BroomTweener;

    public bool m_SelectBroom
    {
        get
        {
            return this.m_Bag.IsSelect("M3Broom");
        }
    }

    /// <summary>
    /// Reading this has a side effect: it returns true at most once per 0.5 seconds and resets the
    /// timer, so sound effects gated on it are throttled.
    /// </summary>
    public bool m_SoundOn
    {
        get
        {
            if (this.soundTimer > 0.5f)
            {
                this.soundTimer = 0f;
                return true;
            }
            return false;
        }
    }

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        this.m_Leaves = new Queue<ItemLeaves>();
        this.m_UnUsedLeaves = new Queue<ItemLeaves>();
        // Creates 50 leaves from random prefabs: 45 scattered over the box and 5 clustered around
        // (70, 86.5), offset by -20..19 in x and -50..49 in y.
        for (int i = 0; i < 45; i++)
        {
            ItemLeaves leaves = Instantiate(this.m_LeavesPrefab[Random.Range(0, this.m_LeavesPrefab.Length)]).GetComponent<ItemLeaves>();
            leaves.transform.SetParent(this.m_LeavesTrans, false);
            Vector2 pos = new Vector2(Random.Range(this.m_MinPos.x, this.m_MaxPos.x), Random.Range(this.m_MinPos.y, this.m_MaxPos.y));
            leaves.Init(this);
            leaves.Init(pos);
            this.m_Leaves.Enqueue(leaves);
        }
        for (int j = 0; j < 5; j++)
        {
            ItemLeaves leaves = Instantiate(this.m_LeavesPrefab[Random.Range(0, this.m_LeavesPrefab.Length)]).GetComponent<ItemLeaves>();
            leaves.transform.SetParent(this.m_LeavesTrans, false);
            leaves.Init(this);
            leaves.Init(new Vector2(70 + Random.Range(-20, 20), 86.5f + Random.Range(-50, 50)));
            this.m_Leaves.Enqueue(leaves);
        }
        this.m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        // The broom tween is kept alive and paused so ClearLeaves can replay the 1 second slide to
        // x 419 any number of times.
        this.m_BroomTweener = this.m_BroomTrans.DOAnchorPosX(419f, 1f, false).SetAutoKill(false).Pause();
    }

    /// <summary>
    /// Lets the swept leaves fall back one by one, each after a random cooldown of 1 to 3 seconds.
    /// </summary>
    private void Update()
    {
        this.soundTimer += Time.deltaTime;
        if (this.m_UnUsedLeaves.Count > 0)
        {
            this.timer += Time.deltaTime;
            // cd starts at 0, so the first queued leaf returns on the next frame. The timer only
            // advances while leaves are waiting.
            if (this.timer > this.cd)
            {
                this.timer = 0f;
                this.cd = Random.Range(1f, 3f);
                ItemLeaves leaves = this.m_UnUsedLeaves.Dequeue();
                Vector2 pos = new Vector2(Random.Range(this.m_MinPos.x, this.m_MaxPos.x), Random.Range(this.m_MinPos.y, this.m_MaxPos.y));
                leaves.Init(pos, Random.Range(1f, 2f));
                this.m_Leaves.Enqueue(leaves);
            }
        }
    }

    public void AddUnUsedLeaves(ItemLeaves Leave)
    {
        this.m_UnUsedLeaves.Enqueue(Leave);
    }

    public void ClearLeaves()
    {
        // Only on-screen leaves are recycled. Leaves already waiting in m_UnUsedLeaves keep
        // returning through Update.
        while (this.m_Leaves.Count > 0)
        {
            this.m_Leaves.Dequeue().Recycle();
        }
        SoundManager.Instance.PlayEffect(SoundName.effect_cleanleave);
        // A repeated sweep during the 1 second slide won't restart it, although the sound still
        // plays each time.
        if (!this.m_BroomTweener.IsPlaying())
        {
            this.m_BroomTweener.Restart();
        }
    }
}
