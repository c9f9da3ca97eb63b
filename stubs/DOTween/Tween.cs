// Stand-in for DOTween (DG.Tweening): a small tween engine; a tween moves a value from its start (taken when the
// tween is made) to its end value, one step per frame by Time.deltaTime, then calls OnComplete once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        OutCirc,
        InOutCirc
    }

    public enum RotateMode
    {
        FastBeyond360
    }

    public delegate void TweenCallback();

    public class Tween
    {
        private readonly Transform target;
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onComplete;

        // apply(p) sets the target's value at eased progress p (0 = start value, 1 = end value).
        internal Tween(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // Tweens play as soon as they are made.
        public Tween Play()
        {
            return this;
        }

        // One frame. Returns false when the tween is over (finished, or its target destroyed).
        internal bool Advance(float deltaTime)
        {
            if (target == null)
            {
                return false;
            }
            elapsed += deltaTime;
            // The small tolerance absorbs float drift: a 1 s tween ends on the 50th frame of 0.02 s.
            if (elapsed >= duration - 0.0001f)
            {
                apply(1f);
                return false;
            }
            apply(Evaluate(ease, elapsed / duration));
            return true;
        }

        internal void Complete()
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }

        internal bool TargetAlive
        {
            get { return target != null; }
        }

        internal bool Targets(Transform transform)
        {
            return ReferenceEquals(target, transform);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1.0 - (t - 1.0) * (t - 1.0));
                case Ease.InOutCirc:
                    if (t < 0.5f)
                    {
                        return (float)((1.0 - Math.Sqrt(1.0 - 4.0 * t * t)) / 2.0);
                    }
                    double u = 2.0 - 2.0 * t;
                    return (float)((Math.Sqrt(1.0 - u * u) + 1.0) / 2.0);
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    // Hidden object that ticks every tween once per frame; made on first use, made again if it was destroyed.
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance;
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                // A destroyed runner means the world was cleared: its tweens belong to objects that are gone.
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        // Drops the target's tweens without completing them; returns how many.
        internal static int Kill(Transform target)
        {
            return tweens.RemoveAll(tween => tween.Targets(target));
        }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            // Tweens made during this pass (e.g. inside OnComplete) start on the next frame; those killed in it stop.
            Tween[] current = tweens.ToArray();
            foreach (Tween tween in current)
            {
                if (!tweens.Contains(tween))
                {
                    continue;
                }
                if (!tween.Advance(deltaTime))
                {
                    tweens.Remove(tween);
                    if (tween.TargetAlive)
                    {
                        tween.Complete();
                    }
                }
            }
        }
    }
}
