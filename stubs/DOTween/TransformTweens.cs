// Stand-in for DOTween (DG.Tweening): the Transform shortcuts DOMove, DOLocalMoveY, DOScale, DORotate and DOKill.
using UnityEngine;

namespace DG.Tweening
{
    public static class TransformTweens
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return new Tween(target, duration, p => target.position = Lerp(start, endValue, p));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.y;
            return new Tween(target, duration, p =>
            {
                Vector3 local = target.localPosition;
                local.y = start + (endValue - start) * p;
                target.localPosition = local;
            });
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.localScale;
            Vector3 end = new Vector3(endValue, endValue, endValue);
            return new Tween(target, duration, p => target.localScale = Lerp(start, end, p));
        }

        // FastBeyond360: the euler angles go linearly from the start to the end value, past 360 if need be.
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 start = target.rotation.eulerAngles;
            return new Tween(target, duration, p => target.rotation = Quaternion.Euler(Lerp(start, endValue, p)));
        }

        // Stops the target's tweens where they are; their OnComplete is not called.
        public static int DOKill(this Transform target)
        {
            return TweenRunner.Kill(target);
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }
    }
}
