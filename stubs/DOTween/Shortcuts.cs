/*
 * Stand-in for DOTween's shortcut extensions (DG.Tweening), written for this project's scripts;
 * not DOTween's code: tweens of Transform, Camera, RectTransform and UI Graphic / Text values, and
 * control of every tween on a target. Shakes and punches are a plain wobble that ends back at the
 * start value; snapping and randomness are taken and not used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.VectorTo(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.FloatTo(target, duration, () => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.VectorTo(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTo(target, duration, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTo(target, duration, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue);
        }

        /// <summary>Fast turns each axis the short way, FastBeyond360 turns the whole angle, LocalAxisAdd adds the angles to the local rotation.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return DOTween.To(target, duration, () => target.localRotation, q => target.localRotation = q, (s, f) => s * Quaternion.Euler(endValue * f));
            }
            return DOTween.To(target, duration, () => target.eulerAngles, e => target.rotation = Quaternion.Euler(e),
                (s, f) => s + (mode == RotateMode.Fast ? new Vector3(Turn(s.x, endValue.x), Turn(s.y, endValue.y), Turn(s.z, endValue.z)) : endValue - s) * f);
        }

        /// <summary>The shortest turn from angle a to angle b, in (-180, 180].</summary>
        static float Turn(float a, float b)
        {
            float d = (b - a) % 360f;
            return d > 180f ? d - 360f : d <= -180f ? d + 360f : d;
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Wobble(target, duration, () => target.localPosition, v => target.localPosition = v, f => Shake(strength, vibrato, f, fadeOut));
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var t = target.transform.DOShakePosition(duration, strength, vibrato, randomness, false, fadeOut);
            t.m_Target = target;
            return t;
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var s = new Vector3(strength, strength, strength);
            return Wobble(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, f => Shake(s, vibrato, f, fadeOut));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Wobble(target, duration, () => target.localScale, v => target.localScale = v, f => Shake(strength, vibrato, f, fadeOut));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Wobble(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, f => Punch(punch, vibrato, elasticity, f));
        }

        /// <summary>A tween that adds offset(fraction) to the start value and is back at the start at the end.</summary>
        internal static Tweener Wobble(object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Func<float, Vector3> offset)
        {
            return DOTween.To(target, duration, getter, setter, (s, f) => f >= 1 ? s : s + offset(f));
        }

        /// <summary>vibrato swings on x (twice as many on y, three times on z), fading out if asked.</summary>
        internal static Vector3 Shake(Vector3 strength, int vibrato, float f, bool fadeOut)
        {
            float a = 2f * MathF.PI * vibrato * f;
            return new Vector3(strength.x * MathF.Sin(a), strength.y * MathF.Sin(2f * a), strength.z * MathF.Sin(3f * a)) * (fadeOut ? 1f - f : 1f);
        }

        /// <summary>A push toward punch that swings back and forth vibrato times, dying out; elasticity scales the back swings.</summary>
        internal static Vector3 Punch(Vector3 punch, int vibrato, float elasticity, float f)
        {
            float s = MathF.Sin(MathF.PI * (vibrato + 1) * f) * (1f - f);
            return punch * (s < 0 ? s * elasticity : s);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Each(target, t => t.Complete(withCallbacks)); }

        public static int DOPause(this Component target) { return DOTween.Each(target, t => t.Pause()); }

        public static int DOPlay(this Component target) { return DOTween.Each(target, t => t.Play()); }

        public static int DOPlayForward(this Component target) { return DOTween.Each(target, t => t.PlayForward()); }

        public static int DOPlayBackwards(this Component target) { return DOTween.Each(target, t => t.PlayBackwards()); }

        public static int DORestart(this Component target, bool includeDelay = true) { return DOTween.Each(target, t => t.Restart(includeDelay)); }

        public static int DORewind(this Component target, bool includeDelay = true) { return DOTween.Each(target, t => t.Rewind(includeDelay)); }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.VectorTo(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.FloatTo(target, duration, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.FloatTo(target, duration, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.VectorTo(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakeAnchorPos(duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return ShortcutExtensions.Wobble(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, f => ShortcutExtensions.Shake(strength, vibrato, f, fadeOut));
        }

        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return ShortcutExtensions.Wobble(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, f => ShortcutExtensions.Punch(punch, vibrato, elasticity, f));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.FloatTo(target, duration, () => target.color.a, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, endValue);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(target, duration, () => target.color, c => target.color = c, (s, f) => s + (endValue - s) * f);
        }

        /// <summary>Adds its change to the color as it goes, so other tweens on the same color still count.</summary>
        public static Tweener DOBlendableColor(this Graphic target, Color endValue, float duration)
        {
            var applied = new Color(0, 0, 0, 0);
            return DOTween.To(target, duration, () =>
            {
                applied = new Color(0, 0, 0, 0);
                return target.color;
            }, change =>
            {
                target.color = target.color + change - applied;
                applied = change;
            }, (s, f) => (endValue - s) * f);
        }

        /// <summary>Types endValue in, one more character as each share of the duration passes.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // This stub ignores richTextEnabled and scrambleMode and drops the start text. Half
            // way through, "abcd" shows as "ab" and nothing more. DOTween instead keeps the rest
            // of the old text after the typed part, can skip rich-text tags, and can fill in
            // scramble characters.
            return DOTween.To(target, duration, () => target.text, s => target.text = s, (s, f) => endValue.Substring(0, f >= 1 ? endValue.Length : (int)(endValue.Length * f)));
        }
    }
}
