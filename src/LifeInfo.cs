/*
 * Tracks lives: the count, seconds left until the next one, an end time for unlimited lives, and
 * the Unix time of the last update. UpdateLifeInfo turns the time since lastUpdatedDate into whole
 * recharges plus progress on the running timer, caps the count at MAX_LIFE and notifies
 * onUpdateLifeCount. While lives are full, lastUpdatedDate is -1, which the next update reads as
 * now, so no time builds up.
 */
using NorlaNex;
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LifeInfo
{
    public int life_count;

    public int remainTime;

    public long unlimitedLifeEndDate;

    public long lastUpdatedDate;

    [NonSerialized]
    public Action onUpdateLifeCount;

    public int GetSecondsSInceLastSaved()
    {
        long Now = DateTime.UtcNow.ToUnixTime();

        // Gives seconds still left on the timer, negative once a recharge is due.
        return remainTime - (int)(Now - lastUpdatedDate);
    }

    public long GetUnlimitedTimeLeft()
    {
        long Now = DateTime.UtcNow.ToUnixTime();
        return unlimitedLifeEndDate - Now;
    }

    public void UpdateLastDate()
    {
        lastUpdatedDate = DateTime.UtcNow.ToUnixTime();
    }

    /// <summary>
    /// Static, so one lock is shared by every LifeInfo; SetAsMaxLife takes it again from inside
    /// UpdateLifeInfo, which a C# lock allows on the same thread.
    /// </summary>
    static object lockObject = new object();

    public void UpdateLifeInfo()
    {
        lock (lockObject)
        {
            long Now = DateTime.UtcNow.ToUnixTime();

            if (lastUpdatedDate < 0)
                lastUpdatedDate = Now;

            int elapsedTime = (int)(Now - lastUpdatedDate);

            if (unlimitedLifeEndDate < Now)
                unlimitedLifeEndDate = -1;

            //update amount of life  1800 sec -> 30 min
            const int RechargeIntevalSecond = DefineValues.LIFE_GENERATION_TIME;

            // With an interval of 1800, remainTime 600 and 4000 s elapsed give 2 lives and 400 s
            // left over, which cuts remainTime to 200; had 700 s been left over, remainTime would
            // become 1800 + 600 - 700 = 1700 and one more life would be added.
            int addLifeCount = elapsedTime / RechargeIntevalSecond;
            elapsedTime -= addLifeCount * RechargeIntevalSecond;

            if (addLifeCount > 0)
                AddLife(addLifeCount);

            if (life_count >= DefineValues.MAX_LIFE)
            {
                SetAsMaxLife();
            }
            else
            {
                if (remainTime <= elapsedTime)
                {
                    remainTime = RechargeIntevalSecond + remainTime - elapsedTime;
                    AddLife(1);
                }
                else
                    remainTime -= elapsedTime;
            }

            UpdateLastDate();

            if (onUpdateLifeCount != null)
                onUpdateLifeCount();

        }
    }
    private void SetAsMaxLife()
    {
        lock (lockObject)
        {
            remainTime = DefineValues.LIFE_GENERATION_TIME;

            life_count = DefineValues.MAX_LIFE;

            lastUpdatedDate = -1;
        }
    }
    public void AddLife(int nCount)
    {
        life_count += nCount;

        if (life_count >= DefineValues.MAX_LIFE)
        {
            SetAsMaxLife();
        }
    }

    public bool UseLife()
    {
        if (GetUnlimitedTimeLeft() > 0)
        {
            // Unlimited life
            return true;
        };

        if (life_count <= 0)
        {
            // no life left.
            return false;
        }

        if (life_count >= DefineValues.MAX_LIFE)
        {
            // When full, lastUpdatedDate is -1, so this update starts the recharge timer with a
            // full interval at the moment the first life is spent.
            UpdateLifeInfo();
        }

        life_count--;

        return true;
    }

    public void AddUnlimitedLife(int nSeconds)
    {
        long Now = DateTime.UtcNow.ToUnixTime();
        // An expired end time is moved to now first, so time is added from the later of now and
        // the current end: 3600 added to an end 500 s ahead gives 4100 s ahead.
        if (unlimitedLifeEndDate < Now)
        {
            unlimitedLifeEndDate = Now;
        }

        unlimitedLifeEndDate += nSeconds;
    }
}
