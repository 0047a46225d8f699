using DG.Tweening;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using PathologicalGames;

public class EffectFactory : Singleton<EffectFactory>
{
    [SerializeField]
    private BlockSpecDB blockSpecDB;    // 블록 스펙이 포함되있는 스크립트오브젝트
    [SerializeField]
    private GameObject effectTestPrefab;
    [SerializeField]
	public GameObject ufoBlockVibratePrefab; // UFO 흔들림 애니메이션 이펙트 프리팹
	[SerializeField]
	public GameObject ufoBlockLInePrefab; // UFO 예상이동지점 일자선형 이펙트 프리팹
	[SerializeField]
	public GameObject ufoX2Prefab; // UFO x2의 4배등 배수 증가 이펙트 프리팹

    private HSPoolManager _poolManager;
    private List<GameObject> _activatedEffect = new List<GameObject>();
    void Awake()
    {
        _poolManager = Singleton<HSPoolManager>.Instance;
    }

    /// <summary>
    /// Returns effect spawned from pool.
    /// 풀에서 가져온 이펙트를 리턴
    /// </summary>
    /// <returns>The effect from pool.</returns>
    public Transform GetEffectByName(string name)
    {
        Transform effect = Singleton<HSPoolManager>.Instance.GetEffect(name);
        _activatedEffect.Add(effect.gameObject);
        return effect;
    }

    public GameObject GetTestEffect()
    {
        return GameObject.Instantiate(effectTestPrefab);
    }



    /// <summary>
    /// If use effect, effector, despawn& return to pool
    /// 풀에 이팩트를 되돌림
    /// </summary>
    /// <param name="effect">Effect object</param>
    public void ReturnEffect(GameObject effect)
    {
        // An Effector component is optional; plain effects are despawned without the hook.
        Effector effector = effect.GetComponent<Effector>();
        if (effector != null)
        {
            effector.OnToPool();
        }
        _poolManager.ReturnEffect(effect);
        _activatedEffect.Remove(effect);
    }

    /// <summary>
    /// This becomes true only when every effect taken from GetEffectByName has been returned
    /// through ReturnEffect.
    /// </summary>
    public bool NoRemainEffect
    {
        get { return _activatedEffect.Count == 0; }
    }

    public void LevelFinish()
    {
        // This returns each effect to the pool and empties the tracking list.
        foreach (var effect in _activatedEffect)
        {
            _poolManager.ReturnEffect(effect);
        }
        _activatedEffect.Clear();
    }
}
