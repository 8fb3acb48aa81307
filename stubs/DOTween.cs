// Stand-in for DOTween (DG.Tweening): the few tweens the game uses, advanced every frame
// by scaled Time.deltaTime from a hidden runner object.
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuint
    }

    public class Tween
    {
        public TweenCallback onComplete;

        /// <summary>
        /// Tweens start with Linear in this stub, unlike DOTween, whose default ease is OutQuad.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal Object target;
        internal float duration;
        internal float elapsed;
        internal System.Action<float> apply; // 按进度 0..1 设置目标

        // 前进 dt 秒；结束（或目标已销毁）时返回 true
        internal bool Step(float dt)
        {
            if (target == null)
            {
                return true;
            }
            elapsed += dt;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            apply(ease == Ease.OutQuint ? 1f - Mathf.Pow(1f - t, 5f) : t);
            if (t < 1f)
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        // 隐藏的驱动对象；引擎重置后（runner == null）重建，旧补间作废
        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween tw in tweens.ToArray())
                {
                    if (tw.Step(Time.deltaTime))
                    {
                        tweens.Remove(tw);
                    }
                }
            }
        }

        static Tween Add(Object target, float duration, System.Action<float> apply)
        {
            if (runner == null)
            {
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            Tween tw = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tw);
            return tw;
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return Add(target, duration, k => target.localScale = Vector3.Lerp(from, endValue, k));
        }

        // 直线移动，再叠加 numJumps 段高度为 jumpPower 的抛物线
        public static Tween DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = target.position;
            return Add(target, duration, k =>
            {
                Vector3 p = Vector3.Lerp(from, endValue, k);
                float f = k * numJumps % 1f;
                p.y += jumpPower * 4f * f * (1f - f);
                target.position = p;
            });
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = target.anchoredPosition.y;
            return Add(target, duration, k =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = Mathf.Lerp(from, endValue, k);
                target.anchoredPosition = p;
            });
        }

        public static Tween SetEase(this Tween t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        public static Tween OnComplete(this Tween t, TweenCallback action)
        {
            t.onComplete = action;
            return t;
        }

        // 补间创建即开始播放，Play 只为调用方保留
        public static Tween Play(this Tween t)
        {
            return t;
        }
    }
}
