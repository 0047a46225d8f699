/*
 * Moves the object along a curved path to a target by building one control point beside the
 * midpoint of the straight line and running a linear DOTween Catmull-Rom path through it. The
 * tween starts from the transform's current position, and `@from` is used only to place the
 * midpoint.
 */
using DG.Tweening;
using UnityEngine;

public class BezierMoveTween : MonoBehaviour
{
    public virtual void PlayBezier(Vector3 @from, Vector3 to, float height, float duration, System.Action onComplete = null, float midRate = 0.5f, bool isLeft = true)
    {
        var mid = @from + (to - @from) * midRate;
        var rotation = Quaternion.Euler(0f, 0, 90f);
        var dir = isLeft ? (to - mid).normalized * height
            : (mid - to).normalized * height;
        // The offset direction is rotated 90° about z, giving a side point: from (0,0,0), to
        // (2,0,0), midRate 0.5, height 1, isLeft gives mid (1,0,0), dir (1,0,0) and point (1,1,0).
        var point = rotation * dir + mid;
        var path = new Vector3[] { point, to };
        transform.DOPath(path, duration, PathType.CatmullRom)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                if (onComplete != null)
                    onComplete.Invoke();
                else
                    Debug.Log("why null");
            });
    }
}
