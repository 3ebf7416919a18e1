// Stands in for DOTween (DG.Tweening): linear tweens advanced by EngineHost.Tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutBack, OutElastic }

    public class Tween
    {
        /// <summary>
        /// Tweens start as Linear in this stub, while DOTween's own default ease is OutQuad.
        /// </summary>
        public Ease ease = Ease.Linear;
    }

    public class Tweener : Tween
    {
        internal UnityEngine.Object target;
        internal Vector3 from, to;
        internal float duration, elapsed;
        internal Action<Vector3> setter;
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();

        static DOTween()
        {
            EngineHost.Tick += Update;
            EngineHost.Resetting += tweens.Clear;
        }

        private static Tweener Add(UnityEngine.Object target, Vector3 from, Vector3 to, float duration, Action<Vector3> setter)
        {
            Tweener t = new Tweener { target = target, from = from, to = to, duration = duration, setter = setter };
            tweens.Add(t);
            return t;
        }

        private static void Update()
        {
            foreach (Tweener t in tweens.ToArray())
            {
                if (t.target == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += Time.deltaTime;
                if (t.elapsed >= t.duration - 1e-4f)
                {
                    tweens.Remove(t);
                    t.setter(t.to);
                    continue;
                }
                // Progress is always linear here, whatever ease SetEase stored; DOTween applies
                // the tween's ease curve instead.
                float k = t.elapsed / t.duration;
                Vector3 a = t.from, b = t.to;
                t.setter(new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k));
            }
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Add(target, target.localScale, endValue, duration, v => target.localScale = v);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Add(target, target.localPosition, endValue, duration, v => target.localPosition = v);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            Vector3 from = new Vector3(target.GetFloat(property), 0, 0);
            return Add(target, from, new Vector3(endValue, 0, 0), duration, v => target.SetFloat(property, v.x));
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}
