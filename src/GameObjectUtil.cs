using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Helpers for Unity objects and transforms.
/// </summary>
public static class GameObjectUtil
{
    // Unity null: true for null and for destroyed objects.
    public static bool ISNull(this UnityEngine.Object obj)
    {
        return obj == null;
    }

    public static bool ISNotNull(this UnityEngine.Object obj)
    {
        return obj != null;
    }

    /// <summary>
    /// Parents child under parent and puts it at the parent's origin, unrotated and unscaled
    /// relative to the parent.
    /// </summary>
    public static void SetParentWithZeroPos(this Transform child, Transform parent)
    {
        child.SetParent(parent);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }

    /// <summary>
    /// Wobbles the transform around Z and back to 0, then calls onComplete.
    /// </summary>
    public static void DoShakeRotationZ(Transform target, Action onComplete)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(target.DORotate(new Vector3(0, 0, 10f), 0.05f));
        seq.Append(target.DORotate(new Vector3(0, 0, -10f), 0.1f));
        seq.Append(target.DORotate(new Vector3(0, 0, 5f), 0.05f));
        seq.Append(target.DORotate(Vector3.zero, 0.05f));
        seq.OnComplete(() =>
        {
            if (onComplete != null)
                onComplete();
        });
    }
}
