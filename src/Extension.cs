/*
 * Extension shortcuts for UI elements: localized text and sprites through LanguageManager,
 * one-second DOTween fades, and instant alpha changes. Every method first completes the running
 * tweens on its target, so the new tween or alpha write starts from the old tween's end value. The
 * bool overloads also set whether the element receives clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public static class Extension
{
    public static void SetText(this Text Text, TextID TextId)
    {
        // The enum's integer value, as a string, is the lookup key; a TextID with value 12 looks
        // up "12".
        Text.text = LanguageManager.Instance.GetText(((int)TextId).ToString());
    }

    public static void SetSpriteText(this Image Image, SpriteTextId SpriteId)
    {
        // Sprite lookup takes the integer id directly, not a string.
        Image.sprite = LanguageManager.Instance.GetSpriteText((int)SpriteId);
    }

    public static Tweener Show(this Image Image)
    {
        // DOComplete jumps running tweens to their end first, so a Hide called during a Show
        // starts from full alpha, not from halfway.
        Image.DOComplete();
        return Image.DOFade(1, 1f);
    }

    public static Tweener Hide(this Image Image)
    {
        Image.DOComplete();
        return Image.DOFade(0, 1f);
    }

    public static Tweener Show(this Image Image, bool RaycastTarget)
    {
        Image.DOComplete();
        Image.raycastTarget = RaycastTarget;
        return Image.DOFade(1, 1f);
    }

    public static Tweener Hide(this Image Image, bool RaycastTarget)
    {
        Image.DOComplete();
        Image.raycastTarget = RaycastTarget;
        return Image.DOFade(0, 1f);
    }

    public static void InVisiable(this Image Image)
    {
        Image.DOComplete();
        // Color is a struct, so it is copied, changed and written back for the change to take
        // effect.
        Color col = Image.color;
        col.a = 0;
        Image.color = col;
    }

    public static void InVisiable(this Image Image, bool RaycastTarget)
    {
        Image.DOComplete();
        Color col = Image.color;
        col.a = 0;
        Image.color = col;
        Image.raycastTarget = RaycastTarget;
    }

    public static void Visiable(this Image Image)
    {
        Image.DOComplete();
        Color col = Image.color;
        col.a = 1;
        Image.color = col;
    }

    public static void Visiable(this Image Image, bool RaycastTarget)
    {
        Image.DOComplete();
        Color col = Image.color;
        col.a = 1.0f;
        Image.color = col;

        Image.raycastTarget = RaycastTarget;
    }


    public static Tweener Show(this Text Text)
    {
        Text.DOComplete();
        return Text.DOFade(1, 1f);
    }

    public static Tweener Hide(this Text Text)
    {
        Text.DOComplete();
        return Text.DOFade(0, 1f);
    }

    public static Tweener Show(this Text Text, bool RaycastTarget)
    {
        Text.DOComplete();
        Text.raycastTarget = RaycastTarget;
        return Text.DOFade(1, 1f);
    }

    public static Tweener Hide(this Text Text, bool RaycastTarget)
    {
        Text.DOComplete();
        Text.raycastTarget = RaycastTarget;
        return Text.DOFade(0, 1f);
    }

    public static void InVisiable(this Text Text)
    {
        Text.DOComplete();
        Color col = Text.color;
        col.a = 0;
        Text.color = col;
    }

    public static void Visiable(this Text Text)
    {
        Text.DOComplete();
        Color col = Text.color;
        col.a = 1;
        Text.color = col;
    }

    public static Tweener PasswordRight(this Text Text)
    {
        Text.DOComplete();
        // Replaces the text with a tick over half a second, scrambling characters as it reveals,
        // with rich text enabled.
        return Text.DOText("✓", 0.5f, true, ScrambleMode.All);
    }
}
