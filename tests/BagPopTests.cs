/*
 * Drives each bag pop-up through the game's own flow and checks its puzzle rules and saved
 * progress. Open starts a game in Mission15, registers a layout for the item's prefab, clicks the
 * item in the bag and returns the pop-up found under the pop panel. The tests then press its
 * handlers directly or through Tap, Dial, Drag and Draw, advance time with Host, and read the
 * results back through Saved, Value, Has, the bag and graphic state. Reopening with keepSave shows
 * what a restart restores. Open sets the log mark that AssertClean reads, so each test opens a
 * pop-up before asserting clean.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>The bag pop-ups, opened as the player does: the item is clicked in the bag during a mission.</summary>
public class BagPopTests
{
    /// <summary>The log's length when the code under test began; exceptions after it fail the test.</summary>
    internal static int s_Mark;


    /// <summary>
    /// The floating hint text of the common window, compared against LanguageManager texts by the
    /// tests that expect a hint.
    /// </summary>
    internal static string Hint { get { return Game.Window<Window_Common>(WindowName.Window_Common).m_FloatingText.text; } }

    /// <summary>Starts the game in a mission, registers the pop-up's layout under its item's name and clicks the item in the bag.</summary>
    static T Open<T>(string item, Action<T> layout = null, bool keepSave = false) where T : BagPopBase
    {
        // keepSave is passed straight through, so a second Open in the same test can keep the
        // progress saved by the first.
        Game.Start(keepSave);
        // The mission prefab is registered before StartMission so the mission can find its layout.
        Layout.Prefab<Mission15>("Mission15");
        GameManager.Instance.StartMission(MissionName.Mission15);
        // Three frames let the mission finish starting before the bag is used.
        Host.Frames(3);
        // The pop-up prefab is registered under the item's own name, the same string that is
        // clicked in the bag below.
        var prefab = Layout.Prefab<T>(item);
        // A lock pop-up gets no item data and an operation name built from the item, e.g. "M1Box"
        // gives "OpenM1Box", the key the M1Box tests check with Saved.
        if (prefab is LockBase l)
        {
            l.m_ItemDatas = new ItemData[0];
            l.m_OpreationName = "Open" + item;
        }
        // The layout runs on the registered prefab, before the click, so its changes are in place
        // when the pop-up opens.
        layout?.Invoke(prefab);
        // The mark is taken just before the click, so exceptions thrown while opening count. Each
        // Open moves it, so a test that reopens is checked only from its latest Open on. The item
        // clicked is the one already held in the bag, or a newly given one.
        s_Mark = Host.Log.Count;
        (Bag.GetItem(item, out var held) ? held : Give(item)).Btn_ItemClick();
        // Two frames give the click time to place the pop-up under the pop panel.
        Host.Frames(2);
        return UIRoot.Instance.m_PopPanel.GetComponentInChildren<T>();
    }


    /// <summary>
    /// Only log entries from s_Mark onward are searched, and only those of type Exception fail the
    /// test.
    /// </summary>
    internal static void AssertClean() { Assert.DoesNotContain(Host.Log.Skip(s_Mark), l => l.type == LogType.Exception); }

    /// <summary>The first n images, each with the button its prefab gives it.</summary>
    static Image[] Buttons(Image[] images, int n)
    {
        // Each of the first n images gets a new Button, so Tap can reach it.
        foreach (var i in images.Take(n)) i.gameObject.AddComponent<Button>();
        // The returned array holds only the first n images; layouts assign it back, so the pop-up
        // sees exactly n triggers.
        return images.Take(n).ToArray();
    }

    /// <summary>
    /// The click goes through Button.OnPointerClick, which calls the listeners only while the
    /// button is active and interactable, so tapping a disabled trigger does nothing.
    /// </summary>
    static void Tap(Component c) { c.GetComponent<Button>().OnPointerClick(new PointerEventData(null)); }

    /// <summary>Taps each dial the given number of times.</summary>
    static void Dial(Image[] dials, params int[] taps)
    {
        // Dial i is tapped taps[i] times, in dial order; dials past the end of taps are left
        // alone, e.g. (0, 0, 0, 1) taps only the fourth dial once.
        for (int i = 0; i < taps.Length; i++) for (int k = 0; k < taps[i]; k++) Tap(dials[i]);
    }

    /// <summary>
    /// Four triggers and one paper item inside the open object, which Job66 takes with
    /// Btn_Operation once the box is open.
    /// </summary>
    static void M1Layout(M1Box p)
    {
        p.m_Triggers = Buttons(p.m_Triggers, 4);
        var paper = Layout.Child<ItemData>(p.m_OpenGo.transform);
        paper.m_OperationName = "GetM1XuanPaper";
        paper.m_ItemName = "M1XuanPaper";
        p.m_ItemDatas = new[] { paper };
    }

    [Fact]
    public void Job66_M1Box_KeyOpensTheBox_ItsItemIsTaken_TheBoxLeavesTheBag()
    {
        var box = Open<M1Box>("M1Box", M1Layout);
        Dial(box.m_Triggers, 2, 3, 5, 6);
        // 0.2 seconds lets the opening finish before the box's open state and item position are
        // checked.
        Host.Run(0.2f);
        Assert.True(Saved("OpenM1Box"));
        Assert.True(box.m_OpenGo.activeSelf);
        Assert.Equal(65f, box.m_ItemTrans[3].anchoredPosition.x, 2);
        box.m_ItemDatas[0].Btn_Operation();
        Assert.True(Has("M1XuanPaper"));
        // Closing once the paper is taken, plus one step, removes the box from the bag and the pop
        // panel.
        UIRoot.Instance.Btn_PopClose();
        Host.Step();
        Assert.False(Has("M1Box"));
        Assert.Null(UIRoot.Instance.m_PopPanel.GetComponentInChildren<M1Box>());
        AssertClean();
    }

    [Fact]
    public void M1Box_WrongKeyStaysShut_CloseWithItsItemLeftKeepsTheBox_SavedOpenIsRestored()
    {
        var box = Open<M1Box>("M1Box", M1Layout);
        // One tap short on the fourth dial leaves the box shut.
        Dial(box.m_Triggers, 2, 3, 5, 5);
        Assert.False(Saved("OpenM1Box"));
        // One more tap brings the fourth dial to 5 + 1 = 6, the 2, 3, 5, 6 that opens it in Job66;
        // the reopen below then checks that this opening was saved and restored.
        Dial(box.m_Triggers, 0, 0, 0, 1);
        UIRoot.Instance.Btn_PopClose();
        Assert.True(Has("M1Box"));
        box = Open<M1Box>("M1Box", M1Layout, keepSave: true);
        Assert.True(box.m_OpenGo.activeSelf);
        Assert.False(box.m_SkipGo.activeSelf);
        AssertClean();
    }

    [Fact]
    public void Job67_M2Bird_FoundBirdIsSavedAndShownAgainAfterARestart()
    {
        // Every trigger starts clear, so any visible alpha after a click or a reopen comes from
        // the pop-up.
        Action<M2Bird> hidden = p => { foreach (var i in p.m_LeftTriggers.Concat(p.m_RightTriggers)) i.color = Color.clear; };
        var pop = Open("M2Bird", hidden);
        pop.Btn_Click(2);
        Host.Run(1.1f);
        Assert.True(Saved("FindM2Bird2"));
        Assert.Equal(1f, pop.m_RightTriggers[2].color.a, 2);
        Assert.False(pop.m_LeftTriggers[2].raycastTarget);
        pop = Open("M2Bird", hidden, keepSave: true);
        // After the restart only bird 2, the one found, is shown again; bird 1 keeps alpha 0.
        Assert.Equal(1f, pop.m_LeftTriggers[2].color.a);
        Assert.Equal(0f, pop.m_LeftTriggers[1].color.a);
        AssertClean();
    }

    /// <summary>
    /// Six right-box switches, no pending operations, and the hero piece set up as type 1 at region
    /// (1, 2), its image the only hero image.
    /// </summary>
    static void M4Layout(M4Box p)
    {
        p.m_RightBoxTriggers = Buttons(p.m_RightBoxTriggers, 6);
        p.m_Operations = new OperationBase[0];
        var hero = p.m_CaoCaoHero;
        hero.m_BagPop = p;
        hero.m_Type = 1;
        // The current and region coordinates start equal, so the piece begins where its region
        // says.
        hero.m_NowPosX = hero.m_RegionX = 1;
        hero.m_NowPosY = hero.m_RegionY = 2;
        p.m_HeroImages = new[] { hero.GetComponent<Image>() };
    }

    static void Drag(DragBase piece, Vector2 delta)
    {
        // One event carries the whole delta through begin, drag and end, so a piece moves a full
        // step in a single call.
        var e = new PointerEventData(null) { delta = delta };
        piece.OnBeginDrag(e);
        piece.OnDrag(e);
        piece.OnEndDrag(e);
    }

    [Fact]
    public void Job68_M4Box_SwordCutsTheRopes_SwitchesInOrderOpenTheRightBox_TheBlockEscapesLeft()
    {
        var box = Open<M4Box>("M4Box", M4Layout);
        Select("M7Sword");
        // With the sword selected, all five ropes are cut in turn.
        for (int i = 0; i < 5; i++) box.Btn_CutStrings(i);
        Assert.True(Enumerable.Range(0, 5).All(i => Saved("CutM4String" + i)));
        Assert.False(box.m_RightBoxCloseMask.raycastTarget);
        Assert.True(box.m_ResetGo.activeSelf);
        // Switches pressed in order 0 to 5 open the right box.
        for (int i = 0; i < 6; i++) box.Btn_RightBoxTrigger(i);
        Assert.True(Saved("OpenM4BoxRight"));
        var start = box.m_CaoCaoHero.GetComponent<RectTransform>().anchoredPosition;
        // Dragging 75 down moves the hero one step, which the next line checks against its start.
        Drag(box.m_CaoCaoHero, new Vector2(0, -75));
        Assert.Equal(start.y - 75, box.m_CaoCaoHero.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.True(Saved("OpenM4BoxLeft"));
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("OpenM4BoxLeft"));
        Assert.False(box.m_SkipGo.activeSelf);
        UIRoot.Instance.Btn_PopClose();
        Assert.False(Has("M4Box"));
        AssertClean();
    }

    [Fact]
    public void M4Box_NoSwordCutsNothing_WrongOrderReenablesTheSwitches_BlockedPieceSnapsBack_UnfinishedOperationKeepsTheBox()
    {
        var box = Open<M4Box>("M4Box", M4Layout);
        box.Btn_CutStrings(0);
        Assert.False(Saved("CutM4String0"));
        // Switches 1 and 0 are swapped, so the right box stays shut and every switch button is
        // enabled again.
        foreach (var i in new[] { 1, 0, 2, 3, 4, 5 }) box.Btn_RightBoxTrigger(i);
        Assert.False(Saved("OpenM4BoxRight"));
        Assert.True(box.m_RightBoxTriggers.All(t => t.GetComponent<Button>().enabled));
        var hero = box.m_CaoCaoHero;
        var start = hero.GetComponent<RectTransform>().anchoredPosition;
        // A move right is blocked: the piece returns to its start and its row stays 2.
        Drag(hero, new Vector2(75, 0));
        Assert.Equal(start, hero.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(2, hero.m_NowPosY);
        Assert.False(Saved("OpenM4BoxLeft"));
        // With one operation added, closing the pop-up keeps the box in the bag, unlike Job68,
        // where the layout's empty operation list lets it leave.
        box.m_Operations = new[] { Layout.Child<OperationBase>(box.transform) };
        UIRoot.Instance.Btn_PopClose();
        Assert.True(Has("M4Box"));
        AssertClean();
    }

    /// <summary>
    /// A DrawSpell with its own line renderer and a child rect for the line is added to the draw
    /// panel and tied back to the pop-up.
    /// </summary>
    static void M5Layout(M5SpellPaper p)
    {
        p.m_DrawSpellOperationName = "DrawM5Spell";
        var draw = p.m_DrawPanel.AddComponent<DrawSpell>();
        draw.m_BagPop = p;
        draw.m_Line = p.m_DrawPanel.AddComponent<LineRenderer>();
        draw.m_Trans = (RectTransform)p.m_DrawPanel.transform;
        draw.m_LineTrans = Layout.Child<RectTransform>(draw.m_Trans);
    }

    /// <summary>The screen point over a point of the rect's local space.</summary>
    internal static Vector2 ScreenOf(Transform rect, float x, float y)
    {
        // The world point is shifted by half the screen, so world (0, 0) lands at the screen
        // centre (Screen.width / 2, Screen.height / 2).
        return (Vector2)rect.TransformPoint(new Vector3(x, y, 0)) + new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    /// <summary>Drags the pen through the grid points (x, y in -1..1) as the player's finger does.</summary>
    static void Draw(DrawSpell draw, params int[] points)
    {
        // One event is reused for the whole stroke, its position moved for each point.
        var e = new PointerEventData(null);
        for (int i = 0; i < points.Length; i += 2)
        {
            // Grid steps are 150 across and 100 up, e.g. (1, -1) is local (150, -100);
            // Input.mousePosition is set too, alongside the event position.
            Input.mousePosition = e.position = ScreenOf(draw.m_Trans, points[i] * 150, points[i + 1] * 100);
            // The first pair begins the drag, each later pair continues it, and the drag ends on
            // the last point.
            if (i == 0) draw.OnBeginDrag(e);
            else draw.OnDrag(e);
        }
        draw.OnEndDrag(e);
    }

    [Fact]
    public void Job69_M5SpellPaper_RedPenDrawsASpellThatIsCollectedIntoTheBag()
    {
        var paper = Open<M5SpellPaper>("M5SpellPaper", M5Layout);
        Select("M10RedPen");
        paper.Btn_GetSpell();
        Assert.True(paper.m_DrawPanel.activeSelf);
        // A knight's jump to the corner and a point above the top row draw no stroke.
        Draw(paper.m_DrawPanel.GetComponent<DrawSpell>(), -1, 0, 1, 1, 0, 2, 0, 1, 1, 0, 0, -1, -1, 0);
        // The drawn shape is recorded as spell 2 under the operation name set by M5Layout.
        Assert.Equal(2, Value("DrawM5Spell"));
        Assert.True(Saved("DrawSpell2"));
        Assert.False(paper.m_DrawPanel.activeSelf);
        // A second press once the spell is drawn collects it; one step later the spell is in the
        // bag and the paper is gone.
        paper.Btn_GetSpell();
        Host.Step();
        Assert.True(Has("M5Spell3"));
        Assert.False(Has("M5SpellPaper"));
        AssertClean();
    }

    [Fact]
    public void M5SpellPaper_WithoutThePenAHint_AShapeThatIsNoSpellIsForgotten()
    {
        var paper = Open<M5SpellPaper>("M5SpellPaper", M5Layout);
        paper.Btn_GetSpell();
        // Without the red pen selected the panel stays closed and hint 2067 is shown.
        Assert.False(paper.m_DrawPanel.activeSelf);
        Assert.Equal(LanguageManager.Instance.GetText("2067"), Hint);
        Select("M10RedPen");
        paper.Btn_GetSpell();
        var draw = paper.m_DrawPanel.GetComponent<DrawSpell>();
        // Three points that make no spell: nothing is recorded, the line is left with one position
        // and the panel stays open.
        Draw(draw, -1, 0, 0, 1, 1, 0);
        Assert.Equal(-1, Value("DrawM5Spell"));
        Assert.Equal(1, draw.m_Line.positionCount);
        Assert.True(paper.m_DrawPanel.activeSelf);
        AssertClean();
    }

    /// <summary>
    /// The slot order for the painting: slot i takes s_Blocks[i].
    /// </summary>
    static readonly string[] s_Blocks = { "M1PaintBlock4", "M1PaintBlock3", "M6PaintBlock2", "M6PaintBlock1" };

    static void M6Layout(M6TableBox p) { p.m_Triggers = Buttons(p.m_Triggers, 4); }

    [Fact]
    public void Job70_M6TableBox_BlocksInOrderRevealThePainting_TheDialsOpenTheBox()
    {
        var box = Open<M6TableBox>("M6TableBox", M6Layout);
        for (int i = 0; i < 4; i++)
        {
            // Each block is selected in the bag before its slot is clicked.
            Select(s_Blocks[i]);
            box.Btn_BlockClick(i);
        }
        Host.Run(1.1f);
        Assert.Equal(1, Value("OpenM6TableBoxPaint"));
        Assert.Equal(0f, box.m_PaintImage.color.a, 2);
        // All four blocks have left the bag once placed.
        Assert.DoesNotContain(s_Blocks, Has);
        Give("M1Abacus");
        // The dials open the box once the abacus is given, and the abacus is used up.
        Dial(box.m_Triggers, 2, 3, 5, 6);
        Assert.True(Saved("OpenM6TableBox"));
        Assert.False(Has("M1Abacus"));
        AssertClean();
    }

    [Fact]
    public void M6TableBox_WrongOrderShowsNothing_AFilledSlotGivesItsBlockBack_SlotsAreRestored()
    {
        var box = Open<M6TableBox>("M6TableBox", M6Layout);
        for (int i = 0; i < 4; i++)
        {
            // Slots get the blocks in reverse, e.g. slot 1 gets s_Blocks[2] and slot 0 gets
            // s_Blocks[3], which the lines below expect back.
            Select(s_Blocks[3 - i]);
            box.Btn_BlockClick(i);
        }
        Assert.Equal(-1, Value("OpenM6TableBoxPaint"));
        // Clicking a filled slot returns its block and clears that slot's saved value.
        box.Btn_BlockClick(1);
        Assert.True(Has(s_Blocks[2]));
        Assert.Equal(-1, Value("SetM6TableBoxBlock1"));
        box = Open<M6TableBox>("M6TableBox", M6Layout, keepSave: true);
        // After reopening, slot 0 still shows its block's sprite, so its saved state was restored.
        Assert.Same(box.m_BlockSprites[0], box.m_BlockImages[0].sprite);
        box.Btn_BlockClick(0);
        Assert.True(Has(s_Blocks[3]));
        AssertClean();
    }

    static void M7Layout(M7LampBox p)
    {
        // Only the first three sign transforms are kept, one for each of the three dials tapped
        // below.
        p.m_SignTrans = p.m_SignTrans.Take(3).ToArray();
    }

    [Fact]
    public void Job71_M7LampBox_GearIsSet_ThreeDialsAtFourOpenTheLamp()
    {
        var box = Open<M7LampBox>("M7LampBox", M7Layout);
        Select("M6Gear");
        box.Btn_SetM7Gear();
        Assert.True(Saved("SetM7Gear"));
        Assert.False(Has("M6Gear"));
        // Four rounds over three dials tap each dial four times.
        for (int k = 0; k < 4; k++) for (int i = 0; i < 3; i++) box.Btn_ItemClick(i);
        Host.Run(0.2f);
        Assert.Equal(-7.5f, box.m_SignTrans[2].anchoredPosition.y, 2);
        Assert.True(Saved("OpenM7LampBox"));
        Assert.True(box.m_OpenGo.activeSelf);
        Assert.False(box.m_CloseGo.activeSelf);
        AssertClean();
    }

    [Fact]
    public void M7LampBox_WithoutTheGearAHint_OtherDialsStayShut()
    {
        var box = Open<M7LampBox>("M7LampBox", M7Layout);
        box.Btn_SetM7Gear();
        Assert.False(Saved("SetM7Gear"));
        Assert.Equal(LanguageManager.Instance.GetText("2029"), Hint);
        // Without the gear set, four taps on dial 0 open nothing and the dial stays tappable.
        for (int k = 0; k < 4; k++) box.Btn_ItemClick(0);
        Host.Run(0.2f);
        Assert.False(Saved("OpenM7LampBox"));
        Assert.True(box.m_ItemTriggers[0].raycastTarget);
        AssertClean();
    }

    [Fact]
    public void Job72_M7TableBox_Key8567OpensTheBoxAndUsesUpThePaperClue()
    {
        // Nine sprites, so a dial tapped up to 8 times has a sprite to show.
        var box = Open<M7TableBox>("M7TableBox", p => p.m_Sprites = Enumerable.Range(0, 9).Select(i => new Sprite()).ToArray());
        Give("M2Table2Paper");
        // Dials take 8, 5, 6 and 7 taps; dial 0's eight taps leave it showing m_Sprites[8], as
        // checked below.
        foreach (var (dial, taps) in new[] { (0, 8), (1, 5), (2, 6), (3, 7) }) for (int k = 0; k < taps; k++) box.Btn_ItemClick(dial);
        Assert.Same(box.m_Sprites[8], box.m_Triggers[0].sprite);
        Assert.True(Saved("OpenM7TableBox"));
        Assert.False(Has("M2Table2Paper"));
        Assert.True(box.m_OpenGo.activeSelf);
        Assert.False(box.m_CloseGo.activeSelf);
        AssertClean();
    }

    static void M8Layout(M8Pestle p)
    {
        // The take trigger starts off and the powder clear, so the test can see the grinding turn
        // them on.
        p.m_GetTrigger.raycastTarget = false;
        p.m_PowderImage.color = Color.clear;
    }

    [Fact]
    public void Job73_M8Pestle_AFlowerIsGroundAndTheBowlOfWaterTakesItsPowder()
    {
        var pestle = Open<M8Pestle>("M8Pestle", M8Layout);
        Select("M4FlowerBlue");
        pestle.Btn_SetFlower();
        Assert.False(Has("M4FlowerBlue"));
        // The blue flower is recorded as item 0 once placed.
        Assert.Equal(0, Value("SetM8Item"));
        // After 1.1 seconds the powder is blue and can be taken.
        Host.Run(1.1f);
        Assert.True(pestle.m_GetTrigger.raycastTarget);
        Assert.Equal(new Color(0, 0, 1, 1), pestle.m_PowderImage.color);
        Select("M5BowlWater");
        pestle.Btn_GetPowder();
        Assert.True(Has("M8BlueBowl"));
        Assert.False(Has("M5BowlWater"));
        Assert.True(Saved("GetM8Item0"));
        // Taking the powder clears the placed item and lets a new flower be set.
        Assert.Equal(-1, Value("SetM8Item"));
        Assert.True(pestle.m_SetTrigger.raycastTarget);
        AssertClean();
    }

    [Fact]
    public void M8Pestle_NoBowlGivesAHint_GroundPowderIsRestored_ThePestleLeavesOnlyWhenAllFourAreTaken()
    {
        var pestle = Open<M8Pestle>("M8Pestle", M8Layout);
        Select("M1FlowerPurple");
        pestle.Btn_SetFlower();
        Host.Run(1.1f);
        pestle.Btn_GetPowder();
        Assert.Equal(LanguageManager.Instance.GetText("2051"), Hint);
        Assert.False(Has("M8PurpleBowl"));
        // Items 0, 2 and 3 are saved as taken directly, leaving only item 1, the purple flower
        // placed above.
        for (int i = 0; i < 4; i++) if (i != 1) GameDataManager.Instance.SaveOperationData("GetM8Item" + i);
        UIRoot.Instance.Btn_PopClose();
        Assert.True(Has("M8Pestle"));
        // Reopening restores the ground powder: it can be taken and no new flower can be set.
        pestle = Open<M8Pestle>("M8Pestle", M8Layout, keepSave: true);
        Assert.True(pestle.m_GetTrigger.raycastTarget);
        Assert.False(pestle.m_SetTrigger.raycastTarget);
        Select("M5BowlWater");
        pestle.Btn_GetPowder();
        Assert.True(Has("M8PurpleBowl"));
        // With the purple bowl taken, all four items are now saved, and closing removes the pestle
        // from the bag.
        UIRoot.Instance.Btn_PopClose();
        Assert.False(Has("M8Pestle"));
        AssertClean();
    }

    static readonly string[] s_Pens = { "M10RedPen", "M8BluePen", "M8PurplePen", "M8YellowPen", "M8WhitePen" };

    [Fact]
    public void Job74_M8PoolBox_ButterfliesPaintedInTheKeyColoursOpenTheBox()
    {
        // The colours the butterflies are compared with; Job74 checks butterfly 2 against green,
        // which sits at index 3.
        var box = Open<M8PoolBox>("M8PoolBox", p => p.m_Colors = new[] { Color.red, Color.yellow, Color.blue, Color.green, Color.white });
        // Every bowl the pens need is in the bag before painting.
        foreach (var bowl in new[] { "M3Paint", "M8BlueBowl", "M8PurpleBowl", "M8YellowBowl", "M8WhiteBowl" }) Give(bowl);
        for (int i = 0; i < 5; i++)
        {
            Select(s_Pens[i]);
            box.Btn_ButterFlyClick(i);
        }
        Assert.Equal(Color.green, box.m_ButterFlyImages[2].color);
        Assert.True(Saved("OpenM8PoolBox"));
        Assert.False(box.m_CloseGo.activeSelf);
        Assert.False(Has("M3Paint") || Has("M8WhiteBowl"));
        Assert.True(Has("M10RedPen"));
        AssertClean();
    }

    static void M9Layout(M9Box p)
    {
        // 48 candies, each an Image on its own new Button child, share 12 sprites.
        p.m_CandyImages = Enumerable.Range(0, 48).Select(i => Layout.Child<Button>(p.transform).gameObject.AddComponent<Image>()).ToArray();
        p.m_CandySprites = Enumerable.Range(0, 12).Select(i => new Sprite()).ToArray();
    }

    [Fact]
    public void Job75_M9Box_WheelKeyThenEveryCandyPairOpensTheBox()
    {
        var box = Open<M9Box>("M9Box", M9Layout);
        Give("M2Bird");
        // Wheels take 1, 1, 2, 2 and 1 taps with the bird in the bag, which opens the first lock
        // and uses the bird.
        foreach (var (wheel, taps) in new[] { (0, 1), (1, 1), (2, 2), (3, 2), (4, 1) }) for (int k = 0; k < taps; k++) box.Btn_ItemClick(wheel);
        Assert.True(Saved("OpenM9Box1"));
        Assert.False(Has("M2Bird"));
        Assert.True(box.m_SkipGo.activeSelf);
        // Candies sharing a sprite are tapped two at a time; the box must stay shut until the last
        // pair.
        foreach (var pair in box.m_CandyImages.GroupBy(c => c.sprite).SelectMany(g => g.Chunk(2)))
        {
            Tap(pair[0]);
            Assert.False(Saved("OpenM9Box"));
            Tap(pair[1]);
        }
        Assert.True(Saved("OpenM9Box"));
        Assert.True(box.m_PaintParts[0].raycastTarget);
        AssertClean();
    }

    [Fact]
    public void M9Box_ADifferentCandyMovesTheSelection_TheSameCandyAgainDropsIt()
    {
        var box = Open<M9Box>("M9Box", M9Layout);
        var candies = box.m_CandyImages;
        var other = candies.First(c => c.sprite != candies[0].sprite);
        // Tapping a candy with a different sprite moves the grey selection to it and leaves the
        // first white.
        Tap(candies[0]);
        Tap(other);
        Assert.Equal(Color.white, candies[0].color);
        Assert.Equal(Color.grey, other.color);
        // Tapping the selected candy again drops the selection.
        Tap(other);
        Assert.Equal(Color.white, other.color);
        var twin = candies.Last(c => c.sprite == candies[0].sprite);
        // A matching pair fades out: after 1.1 seconds the twin's alpha is 0.
        Tap(twin);
        Tap(candies[0]);
        Host.Run(1.1f);
        Assert.Equal(0f, twin.color.a);
        AssertClean();
    }

    [Fact]
    public void Job76_M10Book_APageFlipsThroughItsScrollFramesToTheOtherSide()
    {
        // The right pages and both scroll rows start clear, so each frame of the flip shows as
        // alpha changes.
        var book = Open<M10Book>("M10Book", p => { foreach (var i in p.m_RightBookImages.Concat(p.m_LeftScroolImages).Concat(p.m_RightScroolImages)) i.color = Color.clear; });
        book.Btn_LeftPage(1);
        Assert.False(book.m_LeftBookImages[1].raycastTarget);
        // One step in, the left scroll frame is showing.
        Host.Step();
        Assert.Equal(1f, book.m_LeftScroolImages[1].color.a);
        // After 0.2 seconds the page has crossed: the left page and right scroll are hidden and
        // the right page is shown and tappable.
        Host.Run(0.2f);
        Assert.Equal(0f, book.m_LeftBookImages[1].color.a);
        Assert.Equal(0f, book.m_RightScroolImages[1].color.a);
        Assert.Equal(1f, book.m_RightBookImages[1].color.a);
        Assert.True(book.m_RightBookImages[1].raycastTarget);
        // Turning the page back and then flipping page 2 leaves left page 1 visible again.
        book.Btn_RightPage(1);
        book.Btn_LeftPage(2);
        Assert.Equal(1f, book.m_LeftBookImages[1].color.a);
        AssertClean();
    }

    /// <summary>
    /// Btn_BowlClick is a non-public instance method, so it is reached by reflection and called
    /// with no arguments.
    /// </summary>
    static void BowlClick(M10Bowl bowl) { typeof(M10Bowl).GetMethod("Btn_BowlClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(bowl, null); }

    [Fact]
    public void Job77_M10Bowl_APenDippedInTheBowlTakesItsColour()
    {
        // Colour index 1 is the bowl that turns the plain pen into the red pen.
        var bowl = Open<M10Bowl>("M10Bowl", p => p.m_ColorIndex = 1);
        Select("M2Pen");
        BowlClick(bowl);
        Assert.False(Has("M2Pen"));
        Assert.True(Has("M10RedPen"));
        AssertClean();
    }

    [Fact]
    public void M10Bowl_NoPenOrAPenOfItsOwnColourChangesNothing()
    {
        var bowl = Open<M10Bowl>("M10Bowl", p => p.m_ColorIndex = 1);
        // The pen is only given, not selected, so the click leaves it as it is.
        Give("M2Pen");
        BowlClick(bowl);
        Assert.True(Has("M2Pen"));
        Select("M10RedPen");
        // The red pen already has the bowl's colour, so it stays and stays selected.
        BowlClick(bowl);
        Assert.True(Bag.IsSelect("M10RedPen"));
        AssertClean();
    }

    [Fact]
    public void Job78_M13Pestle_MedicineIsGroundIntoOintmentWhichIsTaken()
    {
        // The ointment starts hidden and untappable, so the test can see grinding reveal it.
        var pestle = Open<M13Pestle>("M13Pestle", p => { p.m_OintmentImage.color = Color.clear; p.m_OintmentImage.raycastTarget = false; });
        Select("M13Medicine");
        pestle.Btn_SetMedicine();
        Assert.True(Saved("SetM13Medicine"));
        Assert.False(Has("M13Medicine"));
        // After 2.1 seconds the ground ointment is visible and can be taken.
        Host.Run(2.1f);
        Assert.True(pestle.m_OintmentImage.raycastTarget);
        Assert.Equal(1f, pestle.m_OintmentImage.color.a);
        pestle.Btn_GetOintmentImage();
        Assert.True(Saved("GetM13Ointment"));
        Assert.True(Has("M13Ointment"));
        // With the ointment taken, closing removes the pestle from the bag.
        UIRoot.Instance.Btn_PopClose();
        Assert.False(Has("M13Pestle"));
        AssertClean();
    }

    [Fact]
    public void M13Pestle_NothingWithoutTheMedicine_GroundOintmentLeftBehindIsShownAfterARestart()
    {
        Action<M13Pestle> layout = p => { p.m_OintmentImage.color = Color.clear; p.m_OintmentImage.raycastTarget = false; };
        var pestle = Open("M13Pestle", layout);
        // Without the medicine selected nothing is saved.
        pestle.Btn_SetMedicine();
        Assert.False(Saved("SetM13Medicine"));
        Select("M13Medicine");
        pestle.Btn_SetMedicine();
        // The ointment ground before the restart is shown and tappable again.
        pestle = Open("M13Pestle", layout, keepSave: true);
        Assert.Equal(1f, pestle.m_OintmentImage.color.a);
        Assert.True(pestle.m_OintmentImage.raycastTarget);
        AssertClean();
    }
}
