/*
 * Keeps a local, per-second countdown of two life timers taken from a LifeInfo record, and passes
 * life changes on to that record. Init stores the record, hooks onUpdateLifeInfo into its update
 * callback and starts CoUpdateTimer. From then on, the mirrored timers change only through the
 * coroutine's decrements or through reloads in that callback. When a timer reaches zero, the
 * coroutine asks LifeInfo to recompute, and any new numbers come back through the callback. Init
 * must run before any property or method, because all of them dereference the stored record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LifeSystem : Singleton<LifeSystem>
{
    private NorlaNex.TLog myLog;

    /// <summary>
    /// Set only by Init.
    /// </summary>
    private LifeInfo lifeData;

    /// <summary>
    /// Mirrored seconds of unlimited life. It is reloaded from LifeInfo and decremented once per
    /// second by CoUpdateTimer.
    /// </summary>
    long unlimitedLifeTimeLeft;
    public int UnlimitedLifeTimeLeft {
        get {
            // Narrowed from long to int for callers.
            return (int)unlimitedLifeTimeLeft;
        }
    }


    public int CurrentLifeCount {
        get {
            return lifeData.life_count;
        }
    }

    /// <summary>
    /// Mirrored seconds until the next refill, kept the same way as unlimitedLifeTimeLeft.
    /// </summary>
    int lifeRefillTimeRemain;
    public int LifeRemainSec {
        get {
            return lifeRefillTimeRemain;
        }
    }

    void Awake()
    {
        myLog = new NorlaNex.TLog("LifeSystem", true);
    }

    public void Init(ref LifeInfo lifeDataParam)
    {
        lifeData = lifeDataParam;
        // Assigning replaces any earlier handler on the record, so only this LifeSystem is
        // notified.
        lifeData.onUpdateLifeCount = onUpdateLifeInfo;
        // StartCoroutine runs the coroutine up to its first yield straight away, so that first
        // pass works on the previous field values. The two reads below then replace whatever it
        // decremented.
        StartCoroutine(CoUpdateTimer());

        lifeRefillTimeRemain = lifeData.GetSecondsSInceLastSaved();
        unlimitedLifeTimeLeft = lifeData.GetUnlimitedTimeLeft();
    }


    /// <summary>
    /// Callback from LifeInfo, and the only place besides Init that reloads both timers.
    /// </summary>
    void onUpdateLifeInfo()
    {
        lifeRefillTimeRemain = lifeData.GetSecondsSInceLastSaved();
        unlimitedLifeTimeLeft = lifeData.GetUnlimitedTimeLeft();
    }

    public bool UseLife()
    {
        return lifeData.UseLife();
    }

    public bool AddLife(int nCount)
    {
        // Refuses only when the count is already at or above MAX_LIFE. The amount added is not
        // trimmed here, so with a maximum of 5 and 4 lives, AddLife(3) still passes 3 on.
        if(lifeData.life_count >= DefineValues.MAX_LIFE)
        {
            return false;
        }

        lifeData.AddLife(nCount);
        return true;
    }

    public void AddUnlimitedLife(int nSeconds)
    {
        lifeData.AddUnlimitedLife(nSeconds);
        // Asks the record to recompute right after extending it, so the new time can reach the
        // mirrored field through the callback.
        UpdateLifeInfo();
    }

    public void UpdateLifeInfo()
    {
        lifeData.UpdateLifeInfo();
    }

    IEnumerator CoUpdateTimer()
    {
        // One WaitForSeconds instance is reused for every tick.
        WaitForSeconds wait = new WaitForSeconds(1.0f);
        UpdateLifeInfo();


        while (true)
        {
            // A value of exactly zero triggers a recompute before the decrement. A timer at 2
            // reads 2, then 1, then 0, and on that third tick UpdateLifeInfo is called.
            if(unlimitedLifeTimeLeft == 0)
            {
                UpdateLifeInfo();
            }
            if(lifeRefillTimeRemain == 0)
            {
                UpdateLifeInfo();
            }

            unlimitedLifeTimeLeft--;
            lifeRefillTimeRemain--;

            yield return wait;
        }
    }


}
