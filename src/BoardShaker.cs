/*
 * Shakes a set of board transforms by jittering their local x and y around a rest position, using
 * per-type settings from a ShakeBoardData asset. Shake cancels any running shake, restores the
 * rest position and starts a coroutine for the matching ShakeInfo. That coroutine waits the delay,
 * moves every target to a new random offset each time shakeFrequency seconds pass, and puts them
 * back at rest when duration ends. InitPos must supply the rest position first.
 */
using NorlaNex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShakeInfo
{
    public ShakeType target;

    public float delay;

    public float duration;

    public Vector2 shakeFactor;
}

public class ShakeBoardData : ScriptableObject
{
    [Header("흔들리는 간격")]
    public float shakeFrequency;

    public List<ShakeInfo> shakeInfos = new List<ShakeInfo>();
}

public class BoardShaker : MonoBehaviour
{
    [SerializeField]
    private List<Transform> listShakeTargets = new List<Transform>();

    public ShakeBoardData shakeData;

    private Coroutine coroutineShake;

    private Vector2 _initPos;

    public void InitPos(Vector2 pos)
    {
        _initPos = pos;
    }

    public void Shake(ShakeType type)
    {
        if (coroutineShake != null)
        {
            StopCoroutine(coroutineShake);
            SetPosition(_initPos.x, _initPos.y);
        }
        // Find returns the first matching entry; with none, the targets stay at rest and no shake
        // starts.
        ShakeInfo shakeInfo = shakeData.shakeInfos.Find((ShakeInfo _info) => _info.target == type);

        if (shakeInfo == null)
        {
            return;
        }

        coroutineShake = StartCoroutine(shaking(shakeInfo));
    }

    private IEnumerator shaking(ShakeInfo info)
    {
        float elapsedTime = 0.0f;
        // Starting freq at the full interval makes the first frame after the delay move the
        // targets at once.
        float freq = shakeData.shakeFrequency;

        if (info.delay > 0)
        {
            yield return new WaitForSeconds(info.delay);
        }

        while (elapsedTime <= info.duration)
        {
            // With shakeFrequency 0.1 and frames of 0.03 s, freq reaches 0.12 after four frames,
            // so a new offset is picked every fourth frame.
            if (freq >= shakeData.shakeFrequency)
            {
                //Caculate new position
                float dx = UnityEngine.Random.Range(-info.shakeFactor.x, info.shakeFactor.x);
                float dy = UnityEngine.Random.Range(-info.shakeFactor.y, info.shakeFactor.y);

                SetPosition(_initPos.x + dx, _initPos.y + dy);

                freq = 0;
            }

            yield return null;

            freq += Time.deltaTime;
            elapsedTime += Time.deltaTime;
        }

        SetPosition(_initPos.x, _initPos.y);
    }

    private void SetPosition(float x,float y)
    {
        // Every target gets the same x and y; each keeps its own z.
        Vector3 localPos;
        for (int i = 0; i < listShakeTargets.Count; i++)
        {
            localPos = listShakeTargets[i].localPosition;
            localPos.x = x;
            localPos.y = y;
            listShakeTargets[i].localPosition = localPos;
        }
    }
}
