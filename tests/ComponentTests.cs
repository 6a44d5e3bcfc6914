/*
 * Runs scene components inside the started game and checks what they leave behind: saved operation
 * data, bag contents, image and raycast state, and RectTransform positions. Each test builds a
 * prefab with Layout, sets the fields it needs, starts the game and a mission, then calls the
 * component's handlers directly and advances frames through Host. Place, Tree, Fight, Pop and
 * Chicken each call Game.Start before building the prefab. Start resets the world first, and with
 * keepSave false it also empties the save folder. Passing keepSave: true keeps that folder, so a
 * second start loads what the first one saved.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static BagPopTests;
using static Game;

/// <summary>Scene pieces, panels, the extra missions and the puzzle components, each in the scene prefab that holds it.</summary>
public class ComponentTests
{
    /// <summary>Starts the game in a scene whose prefab (in Mission3's slot) holds a T that layout sets up, and returns the T of the open scene.</summary>
    static T Place<T>(Action<T, MissionBase> layout = null, bool keepSave = false) where T : Component
    {
        // Start begins by resetting to a fresh world, so the mission prefab must be built after it
        // and not before.
        Game.Start(keepSave);
        // Registers a plain MissionBase prefab under Mission3's name, with one empty chapter and
        // no locks, so StartMission(Mission3) opens this bare scene.
        var scene = Mission<MissionBase>("Mission3");
        // Layout fills null arrays with eight children each, so pops and panels are emptied here;
        // Tree, Fight and Pop put back the single one they need.
        scene.m_Pops = new PopBase[0];
        scene.m_Panels = new PanelBase[0];
        // The piece belongs to the registered prefab, which lets layout set its fields before the
        // mission is created from it.
        var piece = Layout.Child<T>(scene.transform);
        layout?.Invoke(piece, scene);
        // Marks the log position just before the mission starts, at the same point Chicken marks
        // it.
        s_Mark = Host.Log.Count;
        GameManager.Instance.StartMission(MissionName.Mission3);
        Host.Frames(3);
        // Returns the copy inside the running mission, not piece; includeInactive finds pieces
        // under panels and pop-ups, which Layout builds hidden.
        return MissionManager.Instance.m_MissionNow.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Makes the drawing piece the only operation of the scene's one chapter: it needs M2Pen, saves
    /// DrawM1Paint and gives M1XuanPaper, while type chooses drawing or erasing.
    /// </summary>
    static void UIDETBLayout(UIDETB d, MissionBase scene, UIDETB.DrawType type)
    {
        // The first test checks that this sprite's texture ends up as the material's _RendTex.
        d.gameObject.AddComponent<Image>().sprite = new Sprite();
        d.m_OperationName = "DrawM1Paint";
        d.m_NeedItemName = "M2Pen";
        d.m_DrawType = type;
        d.m_FloatingText = "2067";
        d.m_GetItems = new[] { "M1XuanPaper" };
        scene.m_OperationDatas[0].m_ChapterOperationDatas = new OperationBase[] { d };
    }

    /// <summary>Presses at the first point, moves through the others a frame each and lifts.</summary>
    static void Stroke(UIDETB d, params int[] points)
    {
        // One event object serves the whole stroke; each position reaches the piece through
        // Input.mousePosition before the step that follows.
        var e = new PointerEventData(null);
        // points holds x, y pairs in the piece's local space, so its count must be even.
        for (int i = 0; i < points.Length; i += 2)
        {
            Input.mousePosition = ScreenOf(d.transform, points[i], points[i + 1]);
            // Only the first pair presses. For example, Stroke(d, -30, -30, 30, -30) presses at
            // (-30, -30), steps, moves to (30, -30), steps, then lifts.
            if (i == 0) d.OnPointerDown(e);
            Host.Step();
        }
        d.OnPointerUp(e);
    }

    [Fact]
    public void Job79_UIDETB_PaintingOverThePictureWithThePenFinishesIt()
    {
        var d = Place<UIDETB>((p, s) => UIDETBLayout(p, s, UIDETB.DrawType.Draw));
        Select("M2Pen");
        // Goes round the four corners of a 60-unit square about the centre, which covers enough of
        // the picture to finish it.
        Stroke(d, -30, -30, 30, -30, 30, 30, -30, 30);
        Assert.True(Saved("DrawM1Paint"));
        Assert.False(Has("M2Pen"));
        Assert.True(Has("M1XuanPaper"));
        Assert.Same(d.GetComponent<Image>().sprite.texture, d.m_Image.material.GetTexture("_RendTex"));
        // Once the picture is finished it stops taking rays, so no further strokes reach it.
        Assert.False(d.m_Image.raycastTarget);
        AssertClean();
    }

    [Fact]
    public void UIDETB_WithoutThePenAHint_APartialWipeIsNotEnough_ADoneWipeStaysDoneAndGivesItsItemOnce()
    {
        // The same piece set to erase, with its own operation name and reward item.
        Action<UIDETB, MissionBase> eraser = (p, s) =>
        {
            UIDETBLayout(p, s, UIDETB.DrawType.Eraser);
            p.m_OperationName = "CleanM1YanTai";
            p.m_GetItems = new[] { "M2YanTai" };
        };
        var d = Place(eraser);
        // Pressing with nothing selected sets the hint to the localized text of the piece's
        // floating-text key.
        d.OnPointerDown(new PointerEventData(null));
        Assert.Equal(LanguageManager.Instance.GetText("2067"), Hint);
        Select("M2Pen");
        // A single stroke along the bottom edge wipes only part of the picture and so does not
        // save.
        Stroke(d, -30, -30, 30, -30);
        Assert.False(Saved("CleanM1YanTai"));
        var tex = (Texture2D)d.m_Image.material.GetTexture("_RendTex");
        // Near the stroke the render texture is cleared to alpha 0, while pixel (50, 90) still has
        // alpha 1.
        Assert.Equal(0f, tex.GetPixel(20, 20).a);
        Assert.Equal(1f, tex.GetPixel(50, 90).a);
        // The stroke along the top edge completes the wipe and saves it.
        Stroke(d, 30, 30, -30, 30);
        Assert.True(Saved("CleanM1YanTai"));
        // A restart that keeps the save shows the wiped image disabled, and the bag holds exactly
        // one stone: the reward is not given a second time.
        d = Place(eraser, keepSave: true);
        Assert.False(d.m_Image.enabled);
        Assert.Single(GameDataManager.Instance.m_BagData, "M2YanTai");
        Bag.GetItem("M2YanTai", out var stone);
        stone.Btn_ItemClick();
        // Uses the stone up, so the restart that follows shows it is not handed out again.
        Bag.UseItem();
        Place(eraser, keepSave: true);
        Assert.False(Has("M2YanTai"));
        AssertClean();
    }

    /// <summary>
    /// Makes Panel2_Tree the scene's only panel and opens it.
    /// </summary>
    static Panel2_Tree Tree(bool keepSave = false)
    {
        var tree = Place<Panel2_Tree>((p, s) =>
        {
            s.m_Panels = new PanelBase[] { p };
            // Layout returns a bare transform for a Transform field, so the bird is given its
            // Image here.
            p.m_BirdTrans.gameObject.AddComponent<Image>();
        }, keepSave);
        tree.Btn_Open();
        return tree;
    }

    /// <summary>Once the arrow is loaded, shoots at the point (in the shot area's space) that aim gives.</summary>
    static void Fire(Image area, Action shot, Func<Vector2> aim)
    {
        // The test treats a raycast-taking shot area as a loaded arrow. The wait is capped at 100
        // steps so an area that never loads cannot hang the test.
        for (int i = 0; i < 100 && !area.raycastTarget; i++) Host.Step();
        // aim is called only after loading, so Resting reads the bird's position at the moment of
        // the shot.
        var at = aim();
        Input.mousePosition = ScreenOf(area.transform, at.x, at.y);
        shot();
        // Gives the arrow 0.4 s to fly before the caller checks the result.
        Host.Run(0.4f);
    }

    /// <summary>Waits until the bird rests between flights.</summary>
    static Vector2 Resting(RectTransform bird)
    {
        // Steps until two frames in a row give the same anchoredPosition and returns it. There is
        // no cap, so this never returns while the bird keeps moving.
        Vector2 last;
        do
        {
            last = bird.anchoredPosition;
            Host.Step();
        }
        while (last != bird.anchoredPosition);
        return last;
    }

    [Fact]
    public void Job80_Panel2_Tree_TheBowIsMountedAndTheArrowBringsDownTheBird()
    {
        var tree = Tree();
        Select("M6Bow");
        // With M6Bow selected, mounting the bow saves SetM2Bow, sets its purchase flag and uses up
        // the bow.
        tree.Btn_SetBow();
        Assert.True(Saved("SetM2Bow"));
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("SetM2Bow"));
        Assert.False(Has("M6Bow"));
        // Up to 20 shots at the resting bird, because a shot can miss; the loop stops as soon as
        // ShotM2Bird is saved.
        for (int i = 0; i < 20 && !Saved("ShotM2Bird"); i++) Fire(tree.m_ShotTrigger, tree.Btn_Shot, () => Resting(tree.m_BirdTrans));
        Assert.True(Saved("ShotM2Bird"));
        Host.Run(2.5f);
        // Two and a half seconds after the hit, the bird lies at y -360, compared to one decimal
        // place, with the arrow parented to it and its image fully opaque.
        Assert.Equal(-360f, tree.m_BirdTrans.anchoredPosition.y, 1);
        Assert.Same(tree.m_BirdTrans, tree.m_ArrawTrans.parent);
        Assert.Equal(1f, tree.m_BirdImage.color.a);
        AssertClean();
    }

    [Fact]
    public void Panel2_Tree_NoShotBeforeTheBow_AMissReloadsTheArrow_AFallenBirdStaysDown()
    {
        var tree = Tree();
        // A shot before the bow is mounted fires nothing, so the trigger still takes rays.
        tree.Btn_Shot();
        Assert.True(tree.m_ShotTrigger.raycastTarget);
        Select("M6Bow");
        tree.Btn_SetBow();
        // Aiming at (0, -300) misses. The trigger is off while the arrow is out and comes back on
        // after 1.6 s.
        Fire(tree.m_ShotTrigger, tree.Btn_Shot, () => new Vector2(0, -300));
        Assert.False(Saved("ShotM2Bird"));
        Assert.False(tree.m_ShotTrigger.raycastTarget);
        Host.Run(1.6f);
        Assert.True(tree.m_ShotTrigger.raycastTarget);
        // Saves the hit directly. After the restart, the bird stays exactly where it started for 3
        // s.
        GameDataManager.Instance.SaveOperationData("ShotM2Bird");
        tree = Tree(keepSave: true);
        var bird = tree.m_BirdTrans.anchoredPosition;
        Host.Run(3f);
        Assert.Equal(bird, tree.m_BirdTrans.anchoredPosition);
        Assert.Equal(1f, tree.m_BirdImage.color.a);
        AssertClean();
    }

    static Panel7_Fight Fight()
    {
        var fight = Place<Panel7_Fight>((p, s) =>
        {
            s.m_Panels = new PanelBase[] { p };
            // The panel gets nine life images, each built as a child of the panel.
            p.m_LifeImages = Enumerable.Range(0, 9).Select(i => Layout.Child<Image>(p.transform)).ToArray();
        });
        fight.Btn_Open();
        return fight;
    }

    static void Cast(Panel7_Fight fight, bool right)
    {
        // The current sign is the index of the shown sprite. A right cast picks that index; a
        // wrong one picks the next index, wrapping from the last index to 0. If the sprite is not
        // in the list, right gives -1 and wrong gives 0.
        int sign = Array.IndexOf(fight.m_SignSprites, fight.m_SignImage.sprite);
        fight.Btn_SelectSpell(right ? sign : (sign + 1) % fight.m_SignSprites.Length);
        Host.Run(0.3f);
    }

    [Fact]
    public void Job81_Panel7_Fight_TheRightSpellForEverySignBeatsTheBoss()
    {
        var fight = Fight();
        // Selecting the three items closes the bag window.
        foreach (var item in new[] { "M7Sword", "M5Spell1", "M10RedPen" }) Select(item);
        Assert.False(Game.Window<Window_Bag>(WindowName.Window_Bag).gameObject.activeSelf);
        // Twenty-six right casts leave the boss standing; the twenty-seventh saves FightBoss, sets
        // UnLockBaiHu and uses up all three items.
        for (int i = 0; i < 26; i++) Cast(fight, true);
        Assert.False(Saved("FightBoss"));
        Cast(fight, true);
        Assert.True(Saved("FightBoss"));
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("UnLockBaiHu"));
        Assert.False(Has("M7Sword") || Has("M5Spell1") || Has("M10RedPen"));
        Assert.Equal(Color.red, fight.m_MyLifeImages[2].color);
        AssertClean();
    }

    [Fact]
    public void Panel7_Fight_ThreeMissesOfferTheSkip_TooLittleGoldKeepsTheFight_TwentyGoldSkipsIt()
    {
        var fight = Fight();
        // After one wrong cast and 1 s, life image 2 turns black; after a second wrong cast and 3
        // s, the failed panel shows.
        Cast(fight, false);
        Host.Run(1f);
        Assert.Equal(Color.black, fight.m_MyLifeImages[2].color);
        Cast(fight, false);
        Host.Run(3f);
        Assert.True(fight.m_FailedPanel.activeSelf);
        var cw = Game.Window<Window_CW>(WindowName.Window_CW);
        // Confirming the skip without enough gold saves nothing and leaves the gold at 5.
        cw.Btn_CWYes();
        Host.Run(1f);
        Assert.False(Saved("FightBoss"));
        Assert.Equal(5, GameDataManager.Instance.GoldCount);
        cw.Btn_CWCancel();
        Host.Run(1f);
        Assert.False(fight.m_FailedPanel.activeSelf);
        // With 25 gold, confirming the skip saves FightBoss and leaves 5, so the skip costs 20.
        GameDataManager.Instance.GoldCount = 25;
        fight.ShowFaildPanel();
        Host.Run(1f);
        cw.Btn_CWYes();
        Host.Run(1f);
        Assert.True(Saved("FightBoss"));
        Assert.Equal(5, GameDataManager.Instance.GoldCount);
        AssertClean();
    }

    /// <summary>
    /// Puts a HeroChessExtra on a new Image child, links it to the mission and sets its type and
    /// cell. Cells are 75 units apart with y running downward, so cell (1, 2) sits at (75, -150).
    /// </summary>
    static HeroChessExtra Block(Mission15 m, int type, int x, int y)
    {
        var b = Layout.Child<Image>(m.transform).gameObject.AddComponent<HeroChessExtra>();
        b.m_Mission = m;
        b.m_Type = type;
        b.m_PosX = x;
        b.m_PosY = y;
        ((RectTransform)b.transform).anchoredPosition = new Vector2(x * 75, -y * 75);
        return b;
    }

    /// <summary>One drag by (x, y) on the piece; returns where it rests.</summary>
    static Vector2 Drag(Component piece, float x, float y)
    {
        // Sends begin (only to pieces that handle it), drag and end with the same delta, then
        // reports where the piece rests.
        var e = new PointerEventData(null) { delta = new Vector2(x, y) };
        (piece as IBeginDragHandler)?.OnBeginDrag(e);
        ((IDragHandler)piece).OnDrag(e);
        ((IEndDragHandler)piece).OnEndDrag(e);
        return ((RectTransform)piece.transform).anchoredPosition;
    }

    [Fact]
    public void Job43_Mission15_TheBigBlockSlidesOutLocksTheBoardAndBackReturnsToStart()
    {
        var m = Extra<Mission15>(p =>
        {
            p.m_CaoCaoHero = Block(p, 1, 1, 2);
            p.m_Triggers = new[] { p.m_CaoCaoHero.GetComponent<Image>() };
        });
        // Dragging the big block one cell down from row 2 moves it to (75, -225) in row 3, and its
        // trigger stops taking rays.
        Assert.Equal(new Vector2(75, -225), Drag(m.m_CaoCaoHero, 0, -75));
        Assert.Equal(3, m.m_CaoCaoHero.m_PosY);
        Assert.False(m.m_Triggers[0].raycastTarget);
        // Going back to start hides the mission and shows the start window again.
        m.Btn_BackToStart();
        Assert.False(m.gameObject.activeSelf);
        Assert.True(Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void Job82_Mission15_BlocksEnterOnlyFreeCells_ATapSnapsBack()
    {
        var m = Extra<Mission15>(p =>
        {
            p.m_CaoCaoHero = Block(p, 1, 1, 2);
            Block(p, 3, 0, 4);
            Block(p, 3, 3, 4);
        });
        var blocks = m.GetComponentsInChildren<HeroChessExtra>().Where(h => h.m_Type == 3).ToArray();
        var (a, b) = (blocks[0], blocks[1]);
        // Block a starts at cell (0, 4). A downward drag leaves it at (0, -300), and a 3-unit drag
        // snaps back to the same spot; a 75-unit drag right moves it to column 1.
        Assert.Equal(new Vector2(0, -300), Drag(a, 0, -75));
        Assert.Equal(new Vector2(0, -300), Drag(a, 3, 0));
        Assert.Equal(new Vector2(75, -300), Drag(a, 75, 0));
        // Block b moves left from column 3 to column 2. After that, a cannot enter column 2 and
        // stays at (75, -300).
        Assert.Equal(new Vector2(150, -300), Drag(b, -75, 0));
        Assert.Equal(new Vector2(75, -300), Drag(a, 75, 0));
        // With a and b now in row 4 at columns 1 and 2, the same downward drag that moved the big
        // block in Job43 leaves it in row 2.
        Assert.Equal(new Vector2(75, -150), Drag(m.m_CaoCaoHero, 0, -75));
        Assert.Equal(2, m.m_CaoCaoHero.m_PosY);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job83_Mission16_AnArrowBringsDownABirdThatFliesAgainLater()
    {
        var m = Extra<Mission16>(p =>
        {
            // Keeps one bird and one arrow, with the arrow hidden and the trigger off, so that
            // arrow's alpha alone shows a hit.
            p.m_BirdTrans = p.m_BirdTrans.Take(1).ToArray();
            p.m_ShotArraws = p.m_ShotArraws.Take(1).ToArray();
            p.m_ShotArraws[0].color = Color.clear;
            p.m_ShotTrigger.raycastTarget = false;
        });
        // Aims 70 units below the resting bird, up to 20 times, until the arrow turns opaque.
        for (int i = 0; i < 20 && m.m_ShotArraws[0].color.a < 1; i++) Fire(m.m_ShotTrigger, m.Btn_Shot, () => Resting(m.m_BirdTrans[0]) - new Vector2(0, 70));
        Assert.Equal(1f, m.m_ShotArraws[0].color.a);
        // Once the arrow fades, the bird sits at (-750, 0); 2.5 s later it has moved away from
        // that spot.
        for (int i = 0; i < 60 && m.m_ShotArraws[0].color.a > 0; i++) Host.Step();
        Assert.Equal(new Vector2(-750, 0), m.m_BirdTrans[0].anchoredPosition);
        Assert.Equal(0f, m.m_ShotArraws[0].color.a);
        Host.Run(2.5f);
        Assert.NotEqual(new Vector2(-750, 0), m.m_BirdTrans[0].anchoredPosition);
        Assert.Empty(Play.Exceptions());
    }

    static Image Frames(PlayFrameBySprites anim)
    {
        // Three distinct blank sprites make each frame change visible as a change of reference.
        anim.m_Sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        return anim.GetComponent<Image>();
    }

    /// <summary>Whether the animation's image changes frame within the next 0.2 s.</summary>
    static bool Playing(Image anim)
    {
        // Compares sprite references before and after 0.2 s, so a frame change that comes back to
        // the same sprite within that time reads as not playing.
        var sprite = anim.sprite;
        Host.Run(0.2f);
        return sprite != anim.sprite;
    }

    /// <summary>
    /// For the chicken, Layout adds its two frame animations before any other child, so index 0 is
    /// walking and index 1 is pecking.
    /// </summary>
    static Image[] Anims(ChickenControl c) { return c.GetComponentsInChildren<PlayFrameBySprites>().Select(a => a.GetComponent<Image>()).ToArray(); }

    /// <summary>Starts the game in Mission3, its chicken's animations with frames and a spot for the bean powder.</summary>
    static ChickenControl Chicken(bool keepSave = false)
    {
        // Works like Place, but uses Mission3's own prefab so that the chicken's code runs.
        Game.Start(keepSave);
        var m = Mission<Mission3>();
        m.m_Chicken.m_MaxPos = new Vector2(600, 200);
        foreach (var a in m.m_Chicken.GetComponentsInChildren<PlayFrameBySprites>()) Frames(a);
        // The bean spot becomes the chapter's only operation and saves SetM3BeanPowder.
        var beans = Layout.Child<OperationBase>(m.transform);
        beans.m_OperationName = "SetM3BeanPowder";
        beans.m_NeedItemName = "";
        m.m_OperationDatas[0].m_ChapterOperationDatas = new OperationBase[] { beans };
        s_Mark = Host.Log.Count;
        GameManager.Instance.StartMission(MissionName.Mission3);
        Host.Frames(3);
        // Returns the chicken of the running mission, not the one on the prefab.
        return ((Mission3)MissionManager.Instance.m_MissionNow).m_Chicken;
    }

    [Fact]
    public void Job84_ChickenControl_WandersThenWalksToTheBeansAndPecks()
    {
        var chicken = Chicken();
        var anims = Anims(chicken);
        var trans = (RectTransform)chicken.transform;
        // After 1.2 s of wandering, the walk animation is playing and the chicken has moved away
        // from zero.
        Host.Run(1.2f);
        Assert.True(Playing(anims[0]));
        Assert.NotEqual(Vector2.zero, trans.anchoredPosition);
        MissionManager.Instance.m_MissionNow.m_OperationDatas[0].m_ChapterOperationDatas[0].Btn_Operation();
        Host.Run(0.6f);
        // Within 0.6 s of the beans being set, the chicken stands at (458, 106.5) with a flipped x
        // scale of -0.84025. The peck animation runs and the walk animation stops; 8 s later it
        // has not moved.
        Assert.Equal(new Vector2(458, 106.5f), trans.anchoredPosition);
        Assert.Equal(-0.84025f, trans.localScale.x, 3);
        Assert.True(Playing(anims[1]));
        Assert.False(Playing(anims[0]));
        Host.Run(8f);
        Assert.Equal(new Vector2(458, 106.5f), trans.anchoredPosition);
        AssertClean();
    }

    [Fact]
    public void ChickenControl_BeansSetBeforeARestartFindItPeckingAtTheShoveledGround()
    {
        Chicken();
        // With the beans and ShovelM3Ground1 saved before the restart, the chicken ends up at
        // (298, 148) and pecks.
        GameDataManager.Instance.SaveOperationData("SetM3BeanPowder");
        GameDataManager.Instance.SaveOperationData("ShovelM3Ground1");
        var chicken = Chicken(keepSave: true);
        Host.Run(3f);
        Assert.Equal(new Vector2(298, 148), ((RectTransform)chicken.transform).anchoredPosition);
        Assert.True(Playing(Anims(chicken)[1]));
        AssertClean();
    }

    [Fact]
    public void Job85_RockerBase_TheRightPathLightsGreen_AWrongOneSendsTheKnobBack()
    {
        var rocker = Place<RockerBase>((p, s) =>
        {
            p.gameObject.AddComponent<Image>();
            p.m_CorrectKey = "587";
        });
        Drag(rocker, 100, 0);
        Drag(rocker, 0, 100);
        // After a right drag and an up drag, a left drag sends the knob back to zero.
        Assert.Equal(Vector2.zero, Drag(rocker, -100, 0));
        Assert.Equal(new Vector2(100, 0), Drag(rocker, 100, 0));
        // A 10-unit drag does not move the knob from (100, 0), and a 50-unit drag does not move it
        // from (100, -100).
        Assert.Equal(new Vector2(100, 0), Drag(rocker, 10, 0));
        Drag(rocker, 0, -100);
        Assert.Equal(new Vector2(100, -100), Drag(rocker, 50, 0));
        Assert.Equal(new Vector2(0, -100), Drag(rocker, -100, 0));
        // The last drag completes the path: the tip light turns green and the reset trigger stops
        // taking rays.
        Assert.Equal(Color.green, rocker.m_TipLightImage.color);
        Assert.False(rocker.m_ResetTrigger.raycastTarget);
        AssertClean();
    }

    [Fact]
    public void Job85_RouletteBase_DialledDigitsMatchingTheKeySucceed_FullSlotsFlashAndClear()
    {
        var dial = Place<RouletteBase>((p, s) =>
        {
            p.gameObject.AddComponent<Image>();
            // Three slots, matching the three-digit key.
            p.m_Texts = p.m_Texts.Take(3).ToArray();
            p.m_CorrectKey = "123";
        });
        // Each drag is followed by 0.2 s so that each dial turn settles.
        foreach (var angle in new[] { 5, 32, 64, 128 })
        {
            Drag(dial, angle, 0);
            Host.Run(0.2f);
        }
        // This run fills all three slots with 124. The dial stops taking rays, and after 1 s the
        // slots clear and the reset trigger comes back on.
        Assert.Equal("124", string.Concat(dial.m_Texts.Select(t => t.text)));
        Assert.False(dial.GetComponent<Image>().raycastTarget);
        Host.Run(1f);
        Assert.Equal("", dial.m_Texts[0].text);
        Assert.True(dial.m_ResetTrigger.raycastTarget);
        // This run fills the slots with 123, which matches the key. The reset trigger goes off,
        // and after 1 s the digits are still there with the dial still closed to rays.
        foreach (var angle in new[] { 32, 64, 96 })
        {
            Drag(dial, angle, 0);
            Host.Run(0.2f);
        }
        Assert.False(dial.m_ResetTrigger.raycastTarget);
        Host.Run(1f);
        Assert.Equal("123", string.Concat(dial.m_Texts.Select(t => t.text)));
        Assert.False(dial.GetComponent<Image>().raycastTarget);
        AssertClean();
    }

    /// <summary>A pop-up of the scene, opened by its button.</summary>
    static T Pop<T>(Action<T> layout) where T : PopBase
    {
        // Makes the pop-up the scene's only pop, lets layout set it up and opens it with its
        // button.
        var pop = Place<T>((p, s) =>
        {
            s.m_Pops = new PopBase[] { p };
            layout(p);
        });
        pop.Btn_Open();
        return pop;
    }

    [Fact]
    public void Job85_SPMBase_ColumnsShowingTheKeyCloseThePopUp_LabelsWrapRound()
    {
        var spm = Pop<SPMBase>(p =>
        {
            p.m_ChooseNum = new[] { "A", "B", "C" };
            p.m_myKey = new int[2];
            p.m_ItemSpace = 10;
            p.m_CorrectKey = "BC";
        });
        // Four clicks on a column of three labels wrap round past its start. The column's content
        // ends at y 10, and with the key not yet matched the pop-up stays open.
        for (int i = 0; i < 4; i++) spm.Btn_ItemClick(0);
        Host.Run(0.2f);
        Assert.Equal(10, spm.m_ContentTrans[0].anchoredPosition.y);
        Assert.True(spm.gameObject.activeSelf);
        // Two clicks on the second column complete the key. The content sits at y -10, the
        // triggers stop taking rays and the pop-up closes.
        spm.Btn_ItemClick(1);
        spm.Btn_ItemClick(1);
        Host.Run(0.2f);
        Assert.Equal(-10, spm.m_ContentTrans[1].anchoredPosition.y);
        Assert.False(spm.m_ItemTriggers[0].raycastTarget);
        Assert.False(spm.gameObject.activeSelf);
        AssertClean();
    }

    [Fact]
    public void Job85_PMBase_TheTypedCodeIsCheckedWithoutCase_BackAndClearEditIt()
    {
        var pm = Pop<PMBase>(p =>
        {
            p.m_ClickTriggers = p.m_ClickTriggers.Take(2).ToArray();
            // Each of the two triggers gets a Text child, so the fade of its label can be read.
            foreach (var t in p.m_ClickTriggers) Layout.Child<Text>(t.transform);
            p.m_CorrectKeys = "Ab1";
            p.m_IsAutoSuccess = true;
        });
        // Typing x and y and then clearing leaves nothing. Typing a, B and 2, then going back
        // once, leaves aB.
        foreach (var key in new[] { "x", "y" }) pm.Btn_SetNum(key);
        pm.Btn_Clear();
        foreach (var key in new[] { "a", "B", "2" }) pm.Btn_SetNum(key);
        pm.Btn_Back();
        Assert.Equal("aB", pm.m_ContentText.text);
        Assert.True(pm.m_ClickTriggers[0].raycastTarget);
        // Typing 1 makes aB1, which matches Ab1 regardless of case, so the triggers turn off;
        // after 1.6 s the text shows the tick and every label has faded out.
        pm.Btn_SetNum("1");
        Assert.False(pm.m_ClickTriggers[0].raycastTarget);
        Host.Run(1.6f);
        Assert.Equal("✓", pm.m_ContentText.text);
        Assert.Equal(0f, pm.m_ContentText.color.a);
        Assert.Equal(0f, pm.m_ClickTriggers[1].GetComponentInChildren<Text>().color.a);
        AssertClean();
    }

    [Fact]
    public void Job85_BoxLockBase_TheIndexKeyOpensTheBoxAndClosesThePopUp()
    {
        var box = Pop<BoxLockBase>(p =>
        {
            p.m_NumCount = 10;
            p.m_myKey = new int[3];
            p.m_ChooseNum = Enumerable.Range(0, 10).Select(i => "N" + i).ToArray();
            p.m_BoxLockTexts = p.m_BoxLockTexts.Take(3).ToArray();
            p.m_CorrectKey = "120";
            p.m_BoxOpenImage.color = Color.clear;
        });
        box.Btn_OpenPasswords();
        Assert.True(box.m_PasswordGo.activeSelf);
        // Eleven clicks over ten labels wrap slot 0 round to index 1. A wrong code does not close
        // the box.
        for (int i = 0; i < 11; i++) box.Btn_PasswordItemClick(0);
        box.Btn_PasswordOver();
        Assert.True(box.gameObject.activeSelf);
        // Two clicks put slot 1 at N2, while slot 2 stays at index 0, spelling the key 120.
        box.Btn_PasswordItemClick(1);
        box.Btn_PasswordItemClick(1);
        Assert.Equal("N2", box.m_BoxLockTexts[1].text);
        // After 1.2 s the password is marked done, the open image is fully opaque and the pop-up
        // closes.
        Host.Run(1.2f);
        Assert.True(box.m_IsPasswordOver);
        Assert.Equal(1f, box.m_BoxOpenImage.color.a);
        Assert.False(box.gameObject.activeSelf);
        AssertClean();
    }

    [Fact]
    public void Job85_MagnifierBase_ThePictureMovesAgainstTheGlassWithinItsEdges()
    {
        var glass = Place<MagnifierBase>((p, s) =>
        {
            p.m_PixelRate = new Vector2(2, 2);
            p.m_BigPicTrans.sizeDelta = new Vector2(1000, 1000);
            p.m_MaskTrans.sizeDelta = new Vector2(200, 200);
        });
        // A canvas scaled by 2: the glass follows the pointer's screen delta over the scale.
        var scaler = UIRoot.Instance.GetComponent<CanvasScaler>();
        // Setting the reference resolution to half the screen makes the scale 2.
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Host.Step();
        // A screen drag of (100, -40) moves the glass (50, -20). The picture moves the other way,
        // times the pixel rate of 2, to (-100, 40).
        Drag(glass, 100, -40);
        Assert.Equal(new Vector2(50, -20), glass.m_MaskTrans.anchoredPosition);
        Assert.Equal(new Vector2(-100, 40), glass.m_BigPicTrans.anchoredPosition);
        // A large drag stops the glass at (200, -200) and the picture at (-400, 400), which is
        // again -2 times the glass.
        Assert.Equal(new Vector2(200, -200), Drag(glass, 500, -500));
        Assert.Equal(new Vector2(-400, 400), glass.m_BigPicTrans.anchoredPosition);
        AssertClean();
    }

    [Fact]
    public void Job86_ChBaiHu_TailsRockWhileShownAndHoldStillWhileHidden()
    {
        var tail = Place<ChBaiHu>().m_TailTrans[0];
        var rotation = tail.localEulerAngles;
        Host.Run(0.5f);
        Assert.NotEqual(rotation, tail.localEulerAngles);
        // Hiding the tail's parent freezes its rotation; showing it again starts the rocking once
        // more.
        tail.parent.gameObject.SetActive(false);
        rotation = tail.localEulerAngles;
        Host.Run(0.5f);
        Assert.Equal(rotation, tail.localEulerAngles);
        tail.parent.gameObject.SetActive(true);
        Host.Run(0.5f);
        Assert.NotEqual(rotation, tail.localEulerAngles);
        AssertClean();
    }

    /// <summary>The sprites the image shows over the seconds, each change once.</summary>
    static Sprite[] Shown(Image image, float seconds)
    {
        var shown = new System.Collections.Generic.List<Sprite>();
        // Steps in FrameStep increments until the given seconds pass, keeping each non-null sprite
        // that differs from the previous one. A sprite held for several frames counts once, but a
        // return to an earlier sprite counts again.
        for (float t = 0; t < seconds; t += Host.FrameStep)
        {
            Host.Step();
            if (image.sprite != null && (shown.Count == 0 || shown[^1] != image.sprite)) shown.Add(image.sprite);
        }
        return shown.ToArray();
    }

    [Fact]
    public void Job86_ChXXYNormal_ChXXYDemon_EyesBlinkThroughTheirSpritesAndBackAfterThreeSeconds()
    {
        // With three eye sprites a, b and c, a blink is a, b, c, b, a: the sprites forward, then
        // back without repeating c.
        var normal = Place<ChXXYNormal>((p, s) => p.m_WinkInterval = 0.03f);
        var blink = normal.m_EyeSprites.Concat(normal.m_EyeSprites.Reverse().Skip(1));
        // No sprite shows in the first 2.8 s; the next 0.9 s shows one full blink.
        Assert.Empty(Shown(normal.m_EyeImage, 2.8f));
        Assert.Equal(blink, Shown(normal.m_EyeImage, 0.9f));
        var demon = Place<ChXXYDemon>((p, s) => p.m_WinkInterval = 0.03f);
        Assert.Equal(demon.m_EyeSprites.Concat(demon.m_EyeSprites.Reverse().Skip(1)), Shown(demon.m_EyeImage, 3.8f));
        AssertClean();
    }

    [Fact]
    public void Job86_RainAnim_EachStreakShowsItsRainFramesBetweenHiddenPauses()
    {
        var sprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        // Two streak kinds of two sprites each; every image that shows must show one of the four
        // sprites.
        var rain = Place<RainAnim>((p, s) => p.m_Rains = new[] { new RainInfo { m_RainSprites = sprites.Take(2).ToArray() }, new RainInfo { m_RainSprites = sprites.Skip(2).ToArray() } });
        var shown = new bool[8];
        var hidden = new bool[8];
        // Across 300 frames, each of the eight images records whether it was ever shown and
        // whether it was ever hidden.
        for (int f = 0; f < 300; f++)
        {
            Host.Step();
            for (int i = 0; i < 8; i++)
            {
                var image = rain.m_MyImage[i];
                shown[i] |= image.enabled;
                hidden[i] |= !image.enabled;
                Assert.True(!image.enabled || sprites.Contains(image.sprite));
            }
        }
        // All 16 flags must be true, so every image both showed and paused at some point.
        Assert.All(shown.Concat(hidden), Assert.True);
        AssertClean();
    }

    [Fact]
    public void Job86_PlayFrameBySprites_PingPongOnceFromEnableThenDisablesItsObject()
    {
        var anim = Place<PlayFrameBySprites>((p, s) =>
        {
            Frames(p);
            p.m_PlayType = PlayFrameType.PingPong;
            p.m_Loop = false;
            p.m_EndType = PlayFrameEndType.Disable;
            p.m_PlayOnEnable = true;
        });
        var frames = anim.m_Sprites;
        anim.gameObject.SetActive(false);
        // Switching the object off and on again fires its enable, which starts the ping-pong: 0,
        // 1, 2, 1, 0. Then the object disables itself.
        anim.gameObject.SetActive(true);
        Assert.Equal(new[] { frames[0], frames[1], frames[2], frames[1], frames[0] }, Shown(anim.GetComponent<Image>(), 0.6f));
        Assert.False(anim.gameObject.activeSelf);
        AssertClean();
    }

    [Fact]
    public void Job86_ParticleMask_TheStartWindowClipsItsRainToTheWorldCornersOfTheMask()
    {
        // The layout callback edits the registered start-window prefab before GameManager is
        // created, so the window opens with this mask.
        Game.Start(false, () =>
        {
            var rect = (RectTransform)Host.FindPrefab("prefabs", "Window_Start").GetComponent<Window_Start>().m_RainMask.transform;
            rect.anchoredPosition = new Vector2(100, 50);
            rect.sizeDelta = new Vector2(200, 100);
        });
        var mask = Window<Window_Start>(WindowName.Window_Start).m_RainMask;
        // A 200 by 100 mask has its corners at plus or minus 100 and 50 in local space; their
        // world positions must equal the material's four bounds.
        var min = mask.transform.TransformPoint(new Vector3(-100, -50, 0));
        var max = mask.transform.TransformPoint(new Vector3(100, 50, 0));
        Assert.Equal(new[] { min.x, min.y, max.x, max.y }, new[] { "_MinX", "_MinY", "_MaxX", "_MaxY" }.Select(mask.m_Material.GetFloat));
        Assert.Empty(Play.Exceptions());
    }
}
