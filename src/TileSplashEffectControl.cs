/*
 * Plays a splash tile's floor animation. Play hides the owner's icon and starts one pooled
 * FX_FloorTile effect per trigger name, 0.15 seconds apart. 0.2 seconds after the last one starts,
 * the effects are returned to the pool, the icon is shown again and ReplaceIconTopDownAndMe runs.
 * For ONLY, the three effects start at 0, 0.15 and 0.30 seconds, and cleanup runs at 0.50.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class TileSplashEffectControl : MonoBehaviour {

    List<GameObject> _createdEffects = new List<GameObject>();
    Effector _effector;

    TileSplash _tileSplash;
    public void Play(SPLASH_LOCATION_TYPE type, TileSplash ownerSplash)
    {
        _tileSplash = ownerSplash;
        _tileSplash.HideIcon();

        var triggers = GetTriggerOrdersByType(type);

        float waitSec = 0;
        int completeCount = 0;
        for(int i=0;i<triggers.Count;i++)
        {
            var trigger = triggers[i];
            // completeCount rises as each timed effect starts, not when it finishes, so the
            // cleanup timer begins when the last effect starts.
            Observable.Timer(System.TimeSpan.FromSeconds(waitSec)).Subscribe(__ =>
            {
                PlayNextAnimation(trigger);
                completeCount++;
                if (completeCount == triggers.Count)
                {
                    Observable.Timer(System.TimeSpan.FromSeconds(0.2f)).Subscribe(___ =>
                    {
                        Clear();
                        _tileSplash.ReplaceIconTopDownAndMe();
                    });
                }
            });

            waitSec += 0.15f;
        }
    }

    /// <summary>
    /// Gives the effect triggers to play, in order, for each location type; each name becomes one
    /// effect.
    /// </summary>
    private List<string> GetTriggerOrdersByType(SPLASH_LOCATION_TYPE type)
    {
        List<string> triggers = null;
        switch(type)
        {
            case SPLASH_LOCATION_TYPE.ONLY:
                triggers = new List<string>(3) { "FloorTile_R" ,"FloorTile_U" ,"FloorTile_D" };
                break;
            case SPLASH_LOCATION_TYPE.MID:
                triggers = new List<string>(2) { "FloorTile_R", "FloorTile_L" };
                break;
            case SPLASH_LOCATION_TYPE.BRIDGE:
                triggers = new List<string>(1) {  "FloorTile_L" };
                break;                
            case SPLASH_LOCATION_TYPE.TOP:
                triggers = new List<string>(2) { "FloorTile_R", "FloorTile_U","FloorTile_L" };
                break;
            case SPLASH_LOCATION_TYPE.BOTTOM:
                triggers = new List<string>(2) { "FloorTile_R","FloorTile_D" };
                break;
        }
        return triggers;
    }

    private void PlayNextAnimation(string trigger)
    {
        var animationEffect = CreateTheEffect();
        animationEffect.Play(trigger);
    }

    /// <summary>
    /// Each effect is parented at this object's origin and recorded so that Clear can return it to
    /// the pool.
    /// </summary>
    private Effector CreateTheEffect()
    {
        Transform animationEffectObject = Singleton<EffectFactory>.Instance.GetEffectByName("FX_FloorTile");
        GameObjectUtil.SetParentWithZeroPos(animationEffectObject.transform, transform);
        _createdEffects.Add(animationEffectObject.gameObject);
        return animationEffectObject.GetComponent<Effector>();

    }

    private void Clear()
    {
        _tileSplash.ShowIcon();

        // Effects go back to the pool, and _createdEffects is emptied so a later play returns
        // only its own.
        foreach(GameObject effect in _createdEffects)
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(effect);
        }
        _createdEffects.Clear();
    }


}
