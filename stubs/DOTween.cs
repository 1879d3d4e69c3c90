// Replacement for the DOTween library (DG.Tweening): the shortcut tweens the game's scripts call.
// Not DOTween's code: a plain replacement. A tween moves its value linearly over its duration,
// frame by frame, in game time or, after SetUpdate(true), in real time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Component target;
        internal float duration, elapsed;
        internal bool independentUpdate, started;
        internal Action begin;
        internal Action<float> apply;
        internal Action onUpdate, onComplete;

        public Tweener SetUpdate(bool isIndependentUpdate) { independentUpdate = isIndependentUpdate; return this; }
        /// <summary>
        /// The flag is ignored and a finished tween is always dropped, unlike DOTween, where
        /// SetAutoKill(false) keeps it for reuse.
        /// </summary>
        public Tweener SetAutoKill(bool autoKillOnCompletion) { return this; }
        public Tweener OnComplete(Action action) { onComplete = action; return this; }
        public Tweener OnUpdate(Action action) { onUpdate = action; return this; }
    }

    /// <summary>Runs the tweens once a frame; recreated after the scene is unloaded.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        static List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Component target, float duration, Func<float> getter, Action<float> setter, float end)
        {
            if (instance == null)
            {
                tweens.Clear();
                instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            var tween = new Tweener { target = target, duration = duration };
            float start = 0;
            tween.begin = () => start = getter();
            // No easing is applied to p, unlike DOTween, whose default ease is OutQuad.
            tween.apply = p => setter(p >= 1 ? end : start + (end - start) * p);
            tweens.Add(tween);
            return tween;
        }

        // A killed tween loses its target and is dropped at its next update.
        internal static void Kill(Component target)
        {
            foreach (Tweener t in tweens)
                if (t.target == target) t.target = null;
        }

        void Update()
        {
            foreach (Tweener t in tweens.ToArray())
            {
                if (t.target == null) { tweens.Remove(t); continue; }
                if (!t.started) { t.started = true; t.begin(); }
                t.elapsed += t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                float p = t.duration > 0 ? Math.Min(1f, t.elapsed / t.duration) : 1f;
                t.apply(p);
                if (t.onUpdate != null) t.onUpdate();
                if (p >= 1f)
                {
                    tweens.Remove(t);
                    if (t.onComplete != null) t.onComplete();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return DOTweenComponent.Add(t, duration, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return DOTweenComponent.Add(t, duration, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return DOTweenComponent.Add(t, duration, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return DOTweenComponent.Add(t, duration, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            // The start is read from x alone and all three axes get one value, so a non-uniform
            // scale turns uniform on the first frame, unlike DOTween, which tweens each axis from
            // its own start.
            return DOTweenComponent.Add(t, duration, () => t.localScale.x, s => t.localScale = new Vector3(s, s, s), endValue);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return DOTweenComponent.Add(t, duration, () => t.localScale.x, s => t.localScale = new Vector3(s, t.localScale.y, t.localScale.z), endValue);
        }

        /// <summary>Stops the target's running tweens without completing them.</summary>
        public static void DOKill(this Component target)
        {
            DOTweenComponent.Kill(target);
        }

        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            return DOTweenComponent.Add(image, duration, () => image.color.a, a => image.color = new Color(image.color.r, image.color.g, image.color.b, a), endValue);
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return DOTweenComponent.Add(image, duration, () => image.fillAmount, f => image.fillAmount = f, endValue);
        }

        // The new text is typed over the old one as the tween runs.
        public static Tweener DOText(this Text text, string endValue, float duration)
        {
            string start = "";
            return DOTweenComponent.Add(text, duration, () => { start = text.text; return 0f; }, p =>
            {
                int n = (int)Math.Round(endValue.Length * p);
                text.text = endValue.Substring(0, n) + (start.Length > n ? start.Substring(n) : "");
            }, 1f);
        }
    }
}
