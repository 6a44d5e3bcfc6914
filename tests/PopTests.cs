/*
 * Plays each pop-up puzzle through its button handlers, as a player would. It then checks the
 * saved operation keys, the mission values, the bag contents, and the alpha and raycast state of
 * the images. Open starts the game and builds a mission whose only pop-up is T. Every image in it
 * is made transparent, and only images with "Trigger" in their name take raycasts. Open then
 * applies the optional layout, starts the mission, opens the pop-up and returns the pop-up held by
 * the running mission. Helpers from Game such as Select, Give, Has, Saved and Value are used to
 * hand over items and to read the bag and saved data. Opening with keepSave true restarts while
 * keeping what was saved, which the restart tests rely on to check that a solved state is
 * restored.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>Jobs 45-65: the pop-up puzzles, each opened from its mission as the player does.</summary>
public class PopTests
{
    /// <summary>
    /// Starts the game with mission M holding pop-up T (their images hidden and only the triggers
    /// clickable, as the parts are until shown; laid out further by layout), opens the mission,
    /// then the pop-up as its trigger does.
    /// </summary>
    static T Open<T, M>(Action<T, M> layout = null, bool keepSave = false) where T : PopBase where M : MissionBase
    {
        Game.Start(keepSave);
        // When M is MissionBase itself, Mission1's name is used. Otherwise M's type name must
        // parse as a MissionName.
        var name = typeof(M) == typeof(MissionBase) ? MissionName.Mission1 : Enum.Parse<MissionName>(typeof(M).Name);
        var mission = Mission<M>(name.ToString());
        // The mission gets no panels and exactly one pop-up, so m_Pops[0] below finds this pop.
        mission.m_Panels = new PanelBase[0];
        var pop = Layout.Child<T>(mission.transform);
        mission.m_Pops = new PopBase[] { pop };
        // A lock pop-up gets no required items and the operation name "Open" plus its type name.
        // For example, Pop3_Wain saves "OpenPop3_Wain", the key its tests assert. A layout may
        // still replace this name, as the door lock tests do.
        if (pop is LockBase lockPop)
        {
            lockPop.m_ItemDatas = new ItemData[0];
            lockPop.m_OpreationName = "Open" + typeof(T).Name;
        }
        // Passing true includes inactive children, so hidden parts are reset as well.
        foreach (var image in mission.GetComponentsInChildren<Image>(true))
        {
            image.color = new Color(1f, 1f, 1f, 0f);
            image.raycastTarget = image.name.Contains("Trigger");
        }
        // The layout runs after the blanket reset, so it can override it. For example, the
        // firecracker restart test makes its image white again.
        layout?.Invoke(pop, mission);
        // Clearing the log here limits NoExceptions to what happens from the mission's start on.
        Host.Log.Clear();
        GameManager.Instance.StartMission(name);
        // The pop-up is read back from the running mission after three frames, so the test holds
        // the object the game actually uses.
        Host.Frames(3);
        pop = (T)MissionManager.Instance.m_MissionNow.m_Pops[0];
        // Btn_Open opens the pop-up as its trigger would, and one frame lets the opening settle.
        pop.Btn_Open();
        Host.Frames(1);
        return pop;
    }

    static T Open<T>(Action<T> layout = null, bool keepSave = false) where T : PopBase
    {
        // The single-type overload passes MissionBase, so these pop-ups live in Mission1.
        return Open<T, MissionBase>((p, m) => layout?.Invoke(p), keepSave);
    }

    static void Hint(string textId)
    {
        // A hint counts only if the floating text is shown and equals the language table's text
        // for the given id.
        var common = Game.Window<Window_Common>(WindowName.Window_Common);
        Assert.True(common.m_FloatingGo.activeSelf);
        Assert.Equal(LanguageManager.Instance.GetText(textId), common.m_FloatingText.text);
    }

    /// <summary>No exception since the mission started, but the preload noise of the prefabs a test does not register.</summary>
    static void NoExceptions()
    {
        // Joining every message into one string makes a failure print all of them, not just a
        // count.
        Assert.Equal("", string.Join("\n", Play.Exceptions()));
    }

    static float Alpha(Image image) => image.color.a;

    static void Taps(Action<int> tap, string indexes, float wait = 0f)
    {
        // Each character is turned into a tap index by subtracting '0', so "2640" taps 2, 6, 4 and
        // 0. Only single digits work. When wait is above zero, time runs after every tap, the last
        // included.
        foreach (var c in indexes)
        {
            tap(c - '0');
            if (wait > 0f) Host.Run(wait);
        }
    }

    [Fact]
    public void Job45_Pop1Table_DrawerFlipsOpenAndShut()
    {
        var pop = Open<Pop1_Table>();
        // The same drawer is toggled twice. Opening shows its image and makes it clickable, and
        // closing undoes both.
        pop.Btn_OpenTable(2);
        Assert.Equal(1f, Alpha(pop.m_TableImages[2]));
        Assert.True(pop.m_TableImages[2].raycastTarget);
        pop.Btn_OpenTable(2);
        Assert.Equal(0f, Alpha(pop.m_TableImages[2]));
        Assert.False(pop.m_TableImages[2].raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void Job46_Pop2Table_InkStoneAndPaperAreSet()
    {
        var pop = Open<Pop2_Table>();
        // The ink stone and paper are each selected, then set. After 1.1 s both Set keys are saved
        // and both items are gone from the bag.
        Select("M2YanTai");
        pop.Btn_Set();
        Select("M1XuanPaper");
        pop.Btn_Set();
        Host.Run(1.1f);
        Assert.True(Saved("SetM2YanTai") && Saved("SetM1XuanPaper"));
        Assert.False(Has("M2YanTai") || Has("M1XuanPaper"));
        Assert.Equal(1f, Alpha(pop.m_YanTaiImage));
        Assert.Equal(1f, Alpha(pop.m_RightWeightImage));
        NoExceptions();
    }

    [Fact]
    public void Pop2Table_WrongStoneOrNothingShowsHint_AllCollectedStartsChat8()
    {
        var pop = Open<Pop2_Table>();
        // The wrong stone shows hint 2036 and stays in the bag. Once it is deleted, setting with
        // nothing selected shows hint 2040 instead.
        Select("M1YanTai");
        pop.Btn_Set();
        Hint("2036");
        Assert.True(Has("M1YanTai"));
        Bag.DeleteItem("M1YanTai");
        pop.Btn_Set();
        Hint("2040");
        // With all three Get keys saved, closing and reopening the pop-up brings up the chat
        // window within two frames.
        foreach (var key in new[] { "GetM2YanTai", "GetM1XuanPaper", "GetM3InkStick" }) GameDataManager.Instance.SaveOperationData(key);
        UIRoot.Instance.ClosePop();
        pop.Btn_Open();
        Host.Frames(2);
        Assert.True(Game.Window<Window_Chat>(WindowName.Window_Chat).gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void Job47_Pop2Table2_BlackThenWhiteChessRevealsThePaper()
    {
        var pop = Open<Pop2_Table2>();
        // The black piece goes in slot 0 and the white in slot 1. That opens the table, uses up
        // both pieces and makes the paper clickable.
        Select("M3BlackChess");
        pop.Btn_SetChess(0);
        Select("M3WhiteChess");
        pop.Btn_SetChess(1);
        Assert.True(Saved("OpenM2Table2"));
        Assert.False(Has("M3WhiteChess") || Has("M3BlackChess"));
        Assert.True(pop.m_PaperImage.raycastTarget);
        pop.Btn_GetPaper();
        Assert.True(Saved("GetM2Table2Paper") && Has("M2Table2Paper"));
        NoExceptions();
    }

    [Fact]
    public void Pop2Table2_WrongOrderStaysShut_TapTakesThePieceBack()
    {
        var pop = Open<Pop2_Table2>();
        // With the pieces reversed, the table stays shut and slot 1 records the value 1. Tapping
        // slot 1 again returns the black piece and sets the slot to -1.
        Select("M3WhiteChess");
        pop.Btn_SetChess(0);
        Select("M3BlackChess");
        pop.Btn_SetChess(1);
        Assert.False(Saved("OpenM2Table2"));
        Assert.Equal(1, Value("SetM2Table2Chess1"));
        pop.Btn_SetChess(1);
        Assert.True(Has("M3BlackChess"));
        Assert.Equal(-1, Value("SetM2Table2Chess1"));
        NoExceptions();
    }

    [Fact]
    public void Job48_Pop2Tree_BroomSweepsTheLeavesThatFallBackOneByOne()
    {
        // The leaf prefab carries an Image and ItemLeaves. The pop-up spawns 50 of them within
        // m_MaxPos.
        var leaf = Host.NewPrefab("Leaf");
        leaf.AddComponent<Image>();
        leaf.AddComponent<ItemLeaves>();
        var pop = Open<Pop2_Tree>(p => { p.m_LeavesPrefab = new[] { leaf }; p.m_MaxPos = new Vector2(100f, 100f); });
        var leaves = pop.m_LeavesTrans.GetComponentsInChildren<Image>();
        Assert.Equal(50, leaves.Length);
        // Hovering a leaf without the broom leaves every leaf visible after 1.1 s.
        pop.m_LeavesTrans.GetComponentInChildren<ItemLeaves>().OnPointerEnter(new PointerEventData(null));
        Host.Run(1.1f);
        Assert.All(leaves, l => Assert.Equal(1f, Alpha(l)));
        Select("M3Broom");
        // With the broom selected, the same hover moves the broom to x 419 and hides at least 49
        // of the 50 leaves within a second.
        pop.m_LeavesTrans.GetComponentInChildren<ItemLeaves>().OnPointerEnter(new PointerEventData(null));
        Host.Run(1f);
        Assert.Equal(419f, pop.m_BroomTrans.anchoredPosition.x);
        Assert.True(leaves.Count(l => Alpha(l) == 0f) >= 49);
        // Over the next ten seconds leaves come back. The check accepts 3 to 11 visible leaves and
        // allows up to two of those to be not yet clickable.
        Host.Run(10f);
        var back = leaves.Where(l => Alpha(l) == 1f).ToArray();
        Assert.InRange(back.Length, 3, 11);
        Assert.True(back.Count(l => l.raycastTarget) >= back.Length - 2);
        NoExceptions();
    }

    [Fact]
    public void Job49_Pop3Pool_HookPullsTheLotusLeaf_FoodBringsTheFish()
    {
        var pop = Open<Pop3_Pool>();
        // The hook pulls the lotus leaf, saving PullM3LotusLeaf and using up the hook. Once the
        // leaf is clickable again after 2.1 s, a second click yields the black chess piece.
        Select("M3BroomHook");
        pop.Btn_LotusLeafClick();
        Assert.True(Saved("PullM3LotusLeaf"));
        Assert.False(Has("M3BroomHook"));
        Host.Run(2.1f);
        Assert.True(pop.m_LotusLeafImage.raycastTarget);
        pop.Btn_LotusLeafClick();
        Assert.True(Saved("GetM3BlackChess") && Has("M3BlackChess"));
        // Fish food goes through Btn_Flash as well. It saves M3FishFood, uses up the food and
        // shows the first fish.
        Select("M11FishFood");
        pop.Btn_Flash();
        Host.Run(2.1f);
        Assert.True(Saved("M3FishFood"));
        Assert.False(Has("M11FishFood"));
        Assert.Equal(1f, Alpha(pop.m_FishImages[0]));
        NoExceptions();
    }

    [Fact]
    public void Pop3Pool_FishingUpTheBoxKeepsTheFishOnceTheOtherPoolIsDone()
    {
        var pop = Open<Pop3_Pool>();
        // With GetM8PoolBox already saved, fishing with M8Fish sets M3Fishing to 1. The flash
        // trigger is off until the bite, about five seconds later. The second flash then raises
        // the box, and taking it does not give the fish back.
        GameDataManager.Instance.SaveOperationData("GetM8PoolBox");
        Select("M8Fish");
        pop.Btn_Flash();
        Assert.Equal(1, Value("M3Fishing"));
        Assert.False(pop.m_FlashTrigger.raycastTarget);
        Host.Run(5f);
        Assert.True(pop.m_FlashTrigger.raycastTarget);
        pop.Btn_Flash();
        Host.Run(1.1f);
        Assert.True(pop.m_PoolBoxImage.raycastTarget);
        pop.Btn_GetPoolBox();
        Assert.True(Saved("GetM3PoolBox") && Has("M3PoolBox"));
        Assert.False(Has("M8Fish"));
        NoExceptions();
    }

    [Fact]
    public void Job50_Pop3Wain_ThreeStarRoundsOpenThePortal()
    {
        var pop = Open<Pop3_Wain>();
        // The stars become clickable only after the pop-up's opening, which takes up to 3.5 s
        // here.
        Host.Run(3.5f);
        Assert.True(pop.m_StarImages[0].raycastTarget);
        // Three rounds are tapped in order. The first round moves M3WainStep to 1, and after the
        // third the portal and black hole show and the stars stop taking taps.
        Taps(pop.Btn_StarClick, "2640");
        Assert.Equal(1, Value("M3WainStep"));
        Taps(pop.Btn_StarClick, "02361");
        Taps(pop.Btn_StarClick, "4631250");
        Assert.True(Saved("OpenPop3_Wain"));
        Assert.True(pop.m_OpenGo.activeSelf && pop.m_BlackHoleGo.activeSelf);
        Assert.False(pop.m_StarImages[0].raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void Pop3Wain_WrongOrderReplaysTheRound_ReopeningResumesIt()
    {
        var pop = Open<Pop3_Wain>();
        Taps(pop.Btn_StarClick, "2640");
        // A wrong second round ("02316" instead of "02361") leaves the step at 1. The right one
        // moves it to 2, and reopening with the save kept resumes at the third round.
        Taps(pop.Btn_StarClick, "02316");
        Assert.Equal(1, Value("M3WainStep"));
        Taps(pop.Btn_StarClick, "02361");
        Assert.Equal(2, Value("M3WainStep"));
        pop = Open<Pop3_Wain>(keepSave: true);
        Taps(pop.Btn_StarClick, "4631250");
        Assert.True(Saved("OpenPop3_Wain"));
        NoExceptions();
    }

    /// <summary>The compass's four colour slots.</summary>
    static Pop4_Compass OpenCompass(bool keepSave = false)
    {
        return Open<Pop4_Compass>(p =>
        {
            // Every slot array is cut to its first four entries, so the compass has four colour
            // slots.
            p.m_CloseImages = p.m_CloseImages.Take(4).ToArray();
            p.m_ColorImages = p.m_ColorImages.Take(4).ToArray();
            p.m_FontImages = p.m_FontImages.Take(4).ToArray();
            p.m_EffectImages = p.m_EffectImages.Take(4).ToArray();
            p.m_PointerTrans = p.m_PointerTrans.Take(4).ToArray();
        }, keepSave);
    }

    [Fact]
    public void Job51_Pop4Compass_Code3021OpensItAndTurnsThePointers()
    {
        var pop = OpenCompass();
        // The string tip given here is used up when the compass opens.
        Give("M8StringTip");
        // Slot 0 goes round once more: four taps bring a colour back.
        Taps(pop.Btn_ColorClick, "0000000" + "22" + "3");
        // The taps leave slot 0 at 7 mod 4 = 3, slot 1 untouched at 0, slot 2 at 2 and slot 3 at
        // 1, which is the code 3021.
        Assert.True(Saved("OpenM4Compass"));
        Assert.False(Has("M8StringTip"));
        // After 2.1 s, pointer 0 has turned to 285 degrees and effect 3 is shown.
        Host.Run(2.1f);
        Assert.Equal(285f, pop.m_PointerTrans[0].localEulerAngles.z, 1);
        Assert.Equal(1f, Alpha(pop.m_EffectImages[3]));
        NoExceptions();
    }

    [Fact]
    public void Job52_Pop6Table_DrawerCode50127OpensIt()
    {
        var pop = Open<Pop6_Table>();
        Give("M1YuZong");
        // The digits are tapped 0.2 s apart, with 0.3 s more at the end. The drawer then opens,
        // the YuZong is used up and the first item becomes clickable.
        Taps(pop.Btn_TableClick, "50127", 0.2f);
        Host.Run(0.3f);
        Assert.True(Saved("OpenM6Table"));
        Assert.False(Has("M1YuZong"));
        Assert.Equal(1f, Alpha(pop.m_TableImages[3]));
        Assert.True(pop.m_ItemImages[0].raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void Pop6Table_WrongCodeShowsHintAndClearsTheEntry()
    {
        var pop = Open<Pop6_Table>();
        // A wrong last digit shows hint 2066 and clears the entry. Trigger 0 takes taps again and
        // table image 6 is hidden.
        Taps(pop.Btn_TableClick, "50126", 0.2f);
        Hint("2066");
        Assert.False(Saved("OpenM6Table"));
        Assert.True(pop.m_TableTriggers[0].raycastTarget);
        Assert.Equal(0f, Alpha(pop.m_TableImages[6]));
        NoExceptions();
    }

    [Fact]
    public void Job53_Pop7Lamps_LightingInOrderRaisesTheBrick()
    {
        // The pop-up is linked to its Mission7 because lighting a lamp shows the mission's own
        // fire images.
        var pop = Open<Pop7_Lamps, Mission7>((p, m) => p.m_Mission = m);
        pop.Btn_Open(0);
        // Lighting without the fire item shows hint 2016.
        pop.Btn_LightFire();
        Hint("2016");
        Select("M6FireSuriko");
        // Each tap opens lamp i and lights it, 1.1 s apart, in the order 2, 3, 4, 5, 1, 0. This
        // raises the brick and lights all six of the mission's fires.
        Taps(i => { pop.Btn_Open(i); pop.Btn_LightFire(); }, "234510", 1.1f);
        Assert.True(Saved("OpenPop7_Lamps"));
        Assert.False(Has("M6FireSuriko"));
        Assert.Equal(1f, Alpha(pop.m_BrickUpImage));
        Assert.All(pop.m_Mission.m_FireImages.Take(6), f => Assert.Equal(1f, Alpha(f)));
        NoExceptions();
    }

    [Fact]
    public void Pop7Lamps_WrongLampPutsEveryLampOut()
    {
        var pop = Open<Pop7_Lamps, Mission7>((p, m) => p.m_Mission = m);
        Select("M6FireSuriko");
        // Lighting 2 and then 4 skips a lamp. Within 2.1 s all six fires go out and the fire
        // trigger takes taps again.
        Taps(i => { pop.Btn_Open(i); pop.Btn_LightFire(); }, "24");
        Host.Run(2.1f);
        Assert.All(pop.m_Mission.m_FireImages.Take(6), f => Assert.Equal(0f, Alpha(f)));
        Assert.True(pop.m_FireTrigger.raycastTarget);
        NoExceptions();
    }

    /// <summary>The table's ten pieces, side by side.</summary>
    static Pop7_Table OpenChessTable(bool keepSave = false)
    {
        // Ten ChessItem children named Chess0 to Chess9 are placed 100 units apart on x. Their
        // Images become m_ChessItems.
        return Open<Pop7_Table>(p => p.m_ChessItems = Enumerable.Range(0, 10).Select(i =>
        {
            var chess = Layout.Child<ChessItem>(p.transform, "Chess" + i);
            (chess.transform as RectTransform).anchoredPosition = new Vector2(i * 100f, 0f);
            return chess.gameObject.AddComponent<Image>();
        }).ToArray(), keepSave);
    }

    [Fact]
    public void Job54_Pop7Table_SwappingPiecesToTheKeyDropsTheSword()
    {
        var pop = OpenChessTable();
        var chess = pop.m_ChessItems.Select(i => i.GetComponent<ChessItem>()).ToArray();
        // Three click pairs swap pieces 0 with 4, 1 with 6 and 2 with 8. That opens the table,
        // stops the pieces taking taps and drops the sword to y -80 within 2.2 s.
        foreach (var (a, b) in new[] { (0, 4), (1, 6), (2, 8) })
        {
            chess[a].OnPointerClick(new PointerEventData(null));
            chess[b].OnPointerClick(new PointerEventData(null));
        }
        Assert.True(Saved("OpenPop7_Table"));
        Assert.False(pop.m_ChessItems[0].raycastTarget);
        Host.Run(2.2f);
        Assert.Equal(-80f, pop.m_SwordTrans.anchoredPosition.y);
        NoExceptions();
    }

    [Fact]
    public void Pop7Table_DropOnAPieceSwapsThem_DropOnNothingSnapsBack()
    {
        var pop = OpenChessTable();
        var chess = pop.m_ChessItems.Select(i => i.GetComponent<ChessItem>()).ToArray();
        Vector3 home0 = chess[0].transform.position, home4 = chess[4].transform.position;
        // Dragging moves piece 0 with the pointer. Ending the drag over nothing puts it back at
        // its start.
        chess[0].OnBeginDrag(new PointerEventData(null));
        Input.mousePosition = new Vector3(500f, 300f, 0f);
        chess[0].OnDrag(new PointerEventData(null));
        Assert.NotEqual(home0, chess[0].transform.position);
        chess[0].OnEndDrag(new PointerEventData(null));
        Assert.Equal(home0, chess[0].transform.position);
        chess[0].OnBeginDrag(new PointerEventData(null));
        // Ending a drag with the raycast on piece 4 swaps the two pieces' positions.
        chess[0].OnEndDrag(new PointerEventData(null) { pointerCurrentRaycast = new RaycastResult { gameObject = chess[4].gameObject } });
        Assert.Equal(home4, chess[0].transform.position);
        Assert.Equal(home0, chess[4].transform.position);
        NoExceptions();
    }

    [Fact]
    public void Job55_Pop8Pool_FishBitesAndReelsUpTheBox()
    {
        var pop = Open<Pop8_Pool>();
        Select("M8Fish");
        // Fishing uses up the fish and sets M8Fishing to 1. After the five-second bite, a second
        // flash raises the box. Taking it gives the box and the fish back and resets M8Fishing to
        // 0.
        pop.Btn_Flash();
        Assert.Equal(1, Value("M8Fishing"));
        Assert.False(Has("M8Fish"));
        Host.Run(5f);
        Assert.True(pop.m_FlashTrigger.raycastTarget);
        pop.Btn_Flash();
        Host.Run(1.1f);
        Assert.True(pop.m_PoolBoxImage.raycastTarget);
        pop.Btn_GetPoolBox();
        Assert.True(Saved("GetM8PoolBox") && Has("M8PoolBox") && Has("M8Fish"));
        Assert.Equal(0, Value("M8Fishing"));
        NoExceptions();
    }

    [Fact]
    public void Pop8Pool_ReopeningWhileFishingResumesTheBite()
    {
        var pop = Open<Pop8_Pool>();
        Select("M8Fish");
        pop.Btn_Flash();
        // Reopening with the save kept while M8Fishing is 1 puts the flash at y -90, so one more
        // flash finishes the catch.
        pop = Open<Pop8_Pool>(keepSave: true);
        Assert.Equal(-90f, pop.m_FlashTrans.anchoredPosition.y);
        pop.Btn_Flash();
        Host.Run(1.1f);
        Assert.True(pop.m_PoolBoxImage.raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void Job56_Pop8Textile_HammerFixesTheLoomThatSpinsTheString()
    {
        var pop = Open<Pop8_Textile>(p =>
        {
            // The shelf starts tilted to 30 degrees and the string tip at zero width, so the fix
            // and the spin have something visible to change.
            p.m_ShelfRightTrans.localEulerAngles = new Vector3(0f, 0f, 30f);
            p.m_StringTipTrans.localScale = new Vector3(0f, 1f, 1f);
        });
        // With no item selected, the fix shows hint 2028.
        pop.Btn_FixTextile();
        Hint("2028");
        Select("M4Hummer");
        // The hammer saves FixM8Textile and is used up. Within 0.6 s the shelf is level and the
        // wood circle takes taps.
        pop.Btn_FixTextile();
        Assert.True(Saved("FixM8Textile"));
        Assert.False(Has("M4Hummer"));
        Host.Run(0.6f);
        Assert.Equal(0f, pop.m_ShelfRightTrans.localEulerAngles.z, 1);
        Assert.True(pop.m_WoodCircleImage.raycastTarget);
        // Spinning the loom saves StarUpM8Textile and grows the string tip to full width.
        pop.Btn_StarUpTextile();
        Host.Run(2.1f);
        Assert.True(Saved("StarUpM8Textile"));
        Assert.Equal(1f, pop.m_StringTipTrans.localScale.x);
        NoExceptions();
    }

    /// <summary>The six slots of the ball ring.</summary>
    static Pop9_Balls OpenBalls(bool keepSave = false)
    {
        return Open<Pop9_Balls>(p =>
        {
            // The ball and trigger arrays are cut to six, one per slot of the ring.
            p.m_BallImages = p.m_BallImages.Take(6).ToArray();
            p.m_Triggers = p.m_Triggers.Take(6).ToArray();
        }, keepSave);
    }

    [Fact]
    public void Job57_Pop9Balls_WaterBallThenSlidingEveryBallHomeOpensIt()
    {
        var pop = OpenBalls();
        // Opening shows hint 2029 while the water ball is still missing.
        Hint("2029");
        Select("M3WaterBall");
        pop.Btn_SetBall();
        Assert.True(Saved("SetM9WaterBall"));
        Assert.True(pop.m_SkipGo.activeSelf);
        // After the water ball is set, the eleven taps, each 0.6 s apart, slide every ball home.
        // Then no trigger takes taps, ball 0 rests at (0, 120) and the skip button hides.
        Taps(pop.Btn_BallClick, "04350123405", 0.6f);
        Assert.True(Saved("OpenM9Balls"));
        Assert.DoesNotContain(pop.m_Triggers, t => t.raycastTarget);
        Assert.Equal(new Vector2(0f, 120f), pop.m_BallImages[0].rectTransform.anchoredPosition);
        Assert.False(pop.m_SkipGo.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void Pop9Balls_OnlyABallBesideTheGapMovesAndOnlyAfterTheWaterBall()
    {
        var pop = OpenBalls();
        var ball2 = pop.m_BallImages[2].rectTransform;
        // Before the water ball is set, a tap moves nothing, and ball 2 stays at (0, 120).
        pop.Btn_BallClick(0);
        Host.Run(0.6f);
        Assert.Equal(new Vector2(0f, 120f), ball2.anchoredPosition);
        Select("M3WaterBall");
        pop.Btn_SetBall();
        // After it is set, tap 1 moves ball 4 to (125, 20), and tap 0 then brings ball 2 down to
        // (0, -5).
        pop.Btn_BallClick(1);
        Host.Run(0.6f);
        Assert.Equal(new Vector2(125f, 20f), pop.m_BallImages[4].rectTransform.anchoredPosition);
        pop.Btn_BallClick(0);
        Host.Run(0.6f);
        Assert.Equal(new Vector2(0f, -5f), ball2.anchoredPosition);
        NoExceptions();
    }

    [Fact]
    public void Job58_Pop9DoorLock_BothMasksOpenTheDoor()
    {
        // The layout runs after Open names the lock, so it replaces the name with OpenM9Door and
        // links the pop-up to its mission's door.
        var pop = Open<Pop9_DoorLock, Mission9>((p, m) => { p.m_Mission = m; p.m_OpreationName = "OpenM9Door"; });
        Select("M6FireSuriko");
        // A wrong item in a mask slot shows hint 2043.
        pop.Btn_SetMask(0);
        Hint("2043");
        Select("M7LeftMask");
        pop.Btn_SetMask(0);
        Select("M6RightMask");
        pop.Btn_SetMask(1);
        // Both masks save their Set keys and the door key and are used up. Within 2.2 s the pop-up
        // and the door's close trigger are hidden.
        Assert.True(Saved("SetM7LeftMask") && Saved("SetM6RightMask") && Saved("OpenM9Door"));
        Assert.False(Has("M7LeftMask") || Has("M6RightMask"));
        Host.Run(2.2f);
        Assert.False(pop.gameObject.activeSelf);
        Assert.False(pop.m_Mission.m_DoorCloseTrigger.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void Job59_Pop9Firecrackers_FireLightsThemAndShowsThePainting()
    {
        var pop = Open<Pop9_Firecrackers>();
        // Firing with nothing selected saves nothing.
        pop.Btn_Fire();
        Assert.False(Saved("OpenPop9_Firecrackers"));
        Select("M6FireSuriko");
        // With the fire item, the firecrackers open, the item is used up, the particles play and
        // the first painting part is shown.
        pop.Btn_Fire();
        Assert.True(Saved("OpenPop9_Firecrackers"));
        Assert.False(Has("M6FireSuriko"));
        Assert.True(pop.m_Paticle.isPlaying);
        Assert.Equal(1f, Alpha(pop.m_PaintParts[0]));
        NoExceptions();
    }

    [Fact]
    public void Job60_Pop9PlayQin_TheTuneOpensTheTableQin()
    {
        var pop = Open<Pop9_PlayQin>();
        Give("M11Music");
        // The fourteen string taps play the tune. It opens the table qin, uses up the music and
        // stops the strings taking taps.
        Taps(pop.Btn_PlayString, "00445543322110");
        Assert.True(Saved("OpenPop9_PlayQin"));
        Assert.False(Has("M11Music"));
        Assert.False(pop.m_TableQinCloseGo.activeSelf);
        Assert.True(pop.m_TableQinGo.gameObject.activeSelf);
        Assert.False(pop.m_StringTriggers[0].raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void Pop9PlayQin_AWrongTuneClearsTheEntry()
    {
        var pop = Open<Pop9_PlayQin>();
        // Only the last note differs (5 instead of 0), and the qin stays shut.
        Taps(pop.Btn_PlayString, "00445543322115");
        Assert.False(Saved("OpenPop9_PlayQin"));
        NoExceptions();
    }

    /// <summary>Moves a shadow-play hat: '+' for next, '-' for back.</summary>
    static void Hat(Pop9_ShadowPlay pop, int hat, string moves)
    {
        foreach (var m in moves)
        {
            // Any character other than '+' steps the hat back.
            if (m == '+') pop.Btn_Next(hat);
            else pop.Btn_Pre(hat);
        }
    }

    [Fact]
    public void Job61_Pop9ShadowPlay_ThreeHatsMovedByTheirKeysOpenIt()
    {
        var pop = Open<Pop9_ShadowPlay>();
        Hat(pop, 0, "+++++---++---");
        Hat(pop, 1, "+++--++++-");
        Hat(pop, 2, "++-++++---");
        // Setting all three hats opens the lock and hides the pop-up. After 0.2 s the hats sit at
        // x -90, 0 and -60.
        Assert.True(Saved("OpenM9ShadowPlay"));
        Assert.False(pop.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.Equal(new[] { -90f, 0f, -60f }, pop.m_HatTrans.Take(3).Select(t => t.anchoredPosition.x));
        NoExceptions();
    }

    [Fact]
    public void Pop9ShadowPlay_AHatPastItsKeyGoesBackToTheStart()
    {
        var pop = Open<Pop9_ShadowPlay>();
        // Nineteen steps forward carry hat 0 past its key. After 0.2 s it is back at -120, and the
        // lock stays shut even with the other two hats right.
        Hat(pop, 0, new string('+', 19));
        Host.Run(0.2f);
        Assert.Equal(-120f, pop.m_HatTrans[0].anchoredPosition.x);
        Hat(pop, 1, "+++--++++-");
        Hat(pop, 2, "++-++++---");
        Assert.False(Saved("OpenM9ShadowPlay"));
        NoExceptions();
    }

    [Fact]
    public void Job62_Pop9Table_ShadowsSetOnTheStageAndThePaintSlides()
    {
        var pop = Open<Pop9_Table>();
        // With no shadow selected, the button slides the paint up to y 325 and then back to 0, 0.6
        // s each way.
        pop.Btn_MovePaint();
        Host.Run(0.6f);
        Assert.Equal(325f, pop.m_PaintTrans.anchoredPosition.y);
        pop.Btn_MovePaint();
        Host.Run(0.6f);
        Assert.Equal(0f, pop.m_PaintTrans.anchoredPosition.y);
        Select("M9Shadow2");
        // With shadow 2 selected, the same button places that shadow instead. It saves
        // SetM9Shadow2, uses up the item and, within 2 s, shows shadow image index 1 left of the
        // centre.
        pop.Btn_MovePaint();
        Assert.True(Saved("SetM9Shadow2"));
        Assert.False(Has("M9Shadow2"));
        Host.Run(2f);
        Assert.Equal(1f, Alpha(pop.m_ShadowImages[1]));
        Assert.True(pop.m_ShadowImages[1].rectTransform.anchoredPosition.x < 0f);
        NoExceptions();
    }

    [Fact]
    public void Job63_Pop11BookShelf_SortingTheBooksFreesTheMusic()
    {
        var pop = Open<Pop11_BookShelf>(p =>
        {
            // There are 28 book slots and 28 sprites named Book0 to Book27, and the music trigger
            // starts off.
            p.m_BookImages = Enumerable.Range(0, 28).Select(i => Layout.Child<Image>(p.transform)).ToArray();
            p.m_BookSprites = Enumerable.Range(0, 28).Select(i => new Sprite { name = "Book" + i }).ToArray();
            p.m_MusicTrigger.raycastTarget = false;
        });
        // book(slot) returns the index of the sprite shown in that slot, so a solved shelf has
        // book(i) == i everywhere.
        Func<int, int> book = slot => Array.IndexOf(pop.m_BookSprites, pop.m_BookImages[slot].sprite);
        int first = book(0);
        pop.Btn_BookSelect(0);
        // Selecting the same slot twice leaves its book in place.
        pop.Btn_BookSelect(0);
        Assert.Equal(first, book(0));
        Give("M11Paint");
        for (int i = 0; i < 28; i++)
        {
            // This is a selection sort done by taps. For slot i, it finds the slot j at or after i
            // holding book i and swaps the two with two selects. For example, with book 0 in slot
            // 9, it taps 0 and then 9. First throws unless each book appears in exactly one slot.
            int j = Enumerable.Range(i, 28 - i).First(s => book(s) == i);
            if (j == i) continue;
            pop.Btn_BookSelect(i);
            pop.Btn_BookSelect(j);
        }
        // The sorted shelf opens and frees the music. Taking it uses up the paint.
        Assert.True(Saved("OpenPop11_BookShelf"));
        Assert.True(pop.m_MusicTrigger.raycastTarget);
        pop.Btn_GetMusic();
        Assert.True(Saved("GetM11Music") && Has("M11Music"));
        Assert.False(Has("M11Paint"));
        NoExceptions();
    }

    [Fact]
    public void Job64_Pop11Paint_NeedleOnThePointsInOrderFreesTheFishFood()
    {
        var pop = Open<Pop11_Paint>();
        Give("M11Book");
        Select("M11Needle");
        // With the book given and the needle selected, points 0, 5, 6 and 7 in order open the
        // painting and use up both items. After 1.1 s the fish food is shown and takes taps.
        Taps(pop.Btn_TriggerClick, "0567");
        Assert.True(Saved("OpenM11Paint"));
        Assert.False(Has("M11Book") || Has("M11Needle"));
        Host.Run(1.1f);
        Assert.Equal(1f, Alpha(pop.m_FishFoodImage));
        Assert.True(pop.m_FishFoodImage.raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void Pop11Paint_NoNeedleDoesNothing_WrongOrderClearsThePoints()
    {
        var pop = Open<Pop11_Paint>();
        // Without the needle, a point tap does nothing, and trigger 0 still takes taps.
        pop.Btn_TriggerClick(0);
        Assert.True(pop.m_Triggers[0].raycastTarget);
        Select("M11Needle");
        // Taps out of order (7 before 6) clear the points after 1.1 s. Trigger 5 takes taps again
        // and its point image is hidden.
        Taps(pop.Btn_TriggerClick, "0576");
        Host.Run(1.1f);
        Assert.False(Saved("OpenM11Paint"));
        Assert.True(pop.m_Triggers[5].raycastTarget);
        Assert.Equal(0f, Alpha(pop.m_PointImages[5]));
        NoExceptions();
    }

    [Fact]
    public void Job65_Pop11Seismograph_FourRightBallsInAnyOrderOpenIt()
    {
        var pop = Open<Pop11_Seismograph>();
        // Balls 3, 7, 4 and 1 open the seismograph, and the order does not matter. Then trigger 1
        // stops taking taps, and within 1.1 s the open image and ball 0 appear.
        Taps(pop.Btn_TriggerClick, "3741");
        Assert.True(Saved("OpenM11Seismograph"));
        Assert.False(pop.m_Triggers[1].raycastTarget);
        Host.Run(1.1f);
        Assert.Equal(1f, Alpha(pop.m_OpenImage));
        Assert.True(pop.m_BallImage[0].raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void Pop11Seismograph_AWrongBallKeepsItShutUntilTappedOff()
    {
        var pop = Open<Pop11_Seismograph>();
        // Ball 2 is wrong, so {1, 4, 7, 2} stays shut. Tapping 2 again removes it, and adding 3
        // completes {1, 4, 7, 3}.
        Taps(pop.Btn_TriggerClick, "1472");
        Assert.False(Saved("OpenM11Seismograph"));
        Taps(pop.Btn_TriggerClick, "2");
        Host.Run(1.1f);
        Assert.Equal(0f, Alpha(pop.m_Triggers[2]));
        Taps(pop.Btn_TriggerClick, "3");
        Assert.True(Saved("OpenM11Seismograph"));
        NoExceptions();
    }

    static void SaveAll(params string[] keys)
    {
        foreach (var key in keys) GameDataManager.Instance.SaveOperationData(key);
    }

    [Fact]
    public void SolvedPuzzlesReopenSolvedAfterARestart()
    {
        // The first Open only starts a fresh game so these keys can be saved. Each later Open
        // passes keepSave, so the keys carry over into the restart.
        Open<Pop1_Table>();
        SaveAll("SetM2YanTai", "OpenM2Table2", "PullM3LotusLeaf", "M3FishFood", "OpenM4Compass", "OpenM6Table", "FixM8Textile",
            "StarUpM8Textile", "OpenM9Balls", "OpenM9ShadowPlay", "SetM9Shadow3", "OpenM11Paint", "OpenM11Seismograph");
        // A slot value of 1 for chess slot 0 reopens with chess sprite 1 in that slot.
        GameDataManager.Instance.SaveMissionData("SetM2Table2Chess0", 1);
        Assert.Equal(1f, Alpha(Open<Pop2_Table>(keepSave: true).m_YanTaiImage));
        var table2 = Open<Pop2_Table2>(keepSave: true);
        Assert.True(table2.m_PaperImage.raycastTarget && !table2.m_FloatingTrigger.raycastTarget);
        Assert.Equal(table2.m_ChessSprites[1], table2.m_ChessImages[0].sprite);
        var pool = Open<Pop3_Pool>(keepSave: true);
        Assert.Equal(new Vector2(-147f, -110f), pool.m_LotusLeafImage.rectTransform.anchoredPosition);
        Assert.True(pool.m_WaterBallImage.raycastTarget);
        var compass = OpenCompass(true);
        Assert.Equal(285f, compass.m_PointerTrans[0].localEulerAngles.z, 1);
        Assert.Equal(1f, Alpha(compass.m_EffectImages[0]));
        Assert.True(Open<Pop6_Table>(keepSave: true).m_ItemImages[0].raycastTarget);
        // The layout shrinks the string tip to zero, so a full scale after opening shows the saved
        // spin was applied.
        Assert.Equal(Vector3.one, Open<Pop8_Textile>(p => p.m_StringTipTrans.localScale = Vector3.zero, true).m_StringTipTrans.localScale);
        var balls = OpenBalls(true);
        Assert.True(balls.m_FireImage.raycastTarget && !balls.m_SkipGo.activeSelf);
        Assert.Equal(-90f, Open<Pop9_ShadowPlay>(keepSave: true).m_HatTrans[0].anchoredPosition.x);
        Assert.True(Open<Pop9_Table>(keepSave: true).m_ShadowImages[2].raycastTarget);
        Assert.True(Open<Pop11_Paint>(keepSave: true).m_FishFoodImage.raycastTarget);
        Assert.True(Open<Pop11_Seismograph>(keepSave: true).m_BallImage[0].raycastTarget);
        NoExceptions();
    }

    [Fact]
    public void OpenedLocksReopenOpenAfterARestart()
    {
        Open<Pop1_Table>();
        // SetM7LeftMask is saved alone, so only the left mask should come back.
        SaveAll("OpenPop3_Wain", "OpenPop7_Lamps", "OpenPop7_Table", "OpenPop9_Firecrackers", "OpenPop9_PlayQin", "OpenPop11_BookShelf", "SetM7LeftMask");
        var wain = Open<Pop3_Wain>(keepSave: true);
        Assert.True(wain.m_OpenGo.activeSelf && !wain.m_CloseGo.activeSelf);
        var lamps = Open<Pop7_Lamps, Mission7>((p, m) => p.m_Mission = m, true);
        Assert.All(lamps.m_Mission.m_FireImages.Take(6), f => Assert.Equal(1f, Alpha(f)));
        var table = OpenChessTable(true);
        Assert.Equal(new Vector2(0f, -80f), table.m_SwordTrans.anchoredPosition);
        Assert.Equal(1f, Alpha(table.m_TaiChiImage));
        // The layout turns the firecrackers white again, so the alpha of zero afterwards comes
        // from the saved opening.
        var firecrackers = Open<Pop9_Firecrackers>(p => p.m_FirecrackersImage.color = Color.white, true);
        Assert.Equal(0f, Alpha(firecrackers.m_FirecrackersImage));
        Assert.True(firecrackers.m_PaintParts[0].raycastTarget && !firecrackers.m_Paticle.isPlaying);
        Assert.False(Open<Pop9_PlayQin>(keepSave: true).m_TableQinCloseGo.activeSelf);
        Assert.True(Open<Pop11_BookShelf>(p => p.m_MusicTrigger.raycastTarget = false, true).m_MusicTrigger.raycastTarget);
        var door = Open<Pop9_DoorLock, Mission9>((p, m) => { p.m_Mission = m; p.m_OpreationName = "OpenM9Door"; }, true);
        // The left mask shows both in the pop-up and on the mission's door, while the right mask
        // slot stays empty.
        Assert.Equal(1f, Alpha(door.m_MaskImages[0]));
        Assert.Equal(1f, Alpha(door.m_Mission.m_DoorMaskImages[0]));
        Assert.Equal(0f, Alpha(door.m_MaskImages[1]));
        NoExceptions();
    }
}
