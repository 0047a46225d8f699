/*
 * Checks the lobby's rule code directly, without driving the screen: the life refill arithmetic,
 * the coin check, the slot opening order and the episode clear and next-episode logic. Life and
 * progress objects are built in the test from initializers or JSON. The slot test instead builds a
 * bare scene object and calls the private UpdateSlotPriority by reflection before every query.
 * Tests that touch scene or static state call Engine.Reset first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules the lobby's jobs rest on: lives, coins, which slots open, when an episode is done.
public class LobbyRuleTests
{
    [Fact]
    public void ALifeRefillsEvery1800SecondsUpToFiveAndAUseAtFullRestartsTheTimer()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The last update was 1850 s ago, with two lives and 100 s left on the running timer.
        var life = new LifeInfo { life_count = 2, remainTime = 100, unlimitedLifeEndDate = -1, lastUpdatedDate = now - 1850 };

        // 1850 s away: one life for 1800 s, and 50 of the 100 s on the running timer are gone.
        life.UpdateLifeInfo();
        Assert.Equal(3, life.life_count);
        // The range allows the clock to tick between computing now and the call.
        Assert.InRange(life.remainTime, 48, 50);

        // 60 s more: the timer runs out and starts over with the time already past it.
        life.lastUpdatedDate -= 60;
        life.UpdateLifeInfo();
        Assert.Equal(4, life.life_count);
        Assert.InRange(life.remainTime, 1788, 1790);

        // Three periods more: capped at five, the timer waits full.
        life.lastUpdatedDate -= 3 * 1800;
        life.UpdateLifeInfo();
        Assert.Equal(5, life.life_count);
        Assert.Equal(1800, life.remainTime);

        // Using a life at the cap restarts the countdown, so GetSecondsSInceLastSaved reads a full
        // period less at most one second.
        Assert.True(life.UseLife());
        Assert.Equal(4, life.life_count);
        Assert.InRange(life.GetSecondsSInceLastSaved(), 1799, 1800);
    }

    [Fact]
    public void SpendingCoinsIsRefusedWhenTheyAreShort()
    {
        var user = new UserInfoContainer { myInfo = new UserInfo { coin = 15 } };
        Assert.False(user.IsEnoughToSpendCoin(20));
        // A refused spend returns the unchanged balance of 15.
        Assert.Equal(15, user.SpendCoin(20));
        Assert.Equal(15, user.myInfo.coin);
        // Spending exactly the balance is allowed and leaves 0.
        Assert.Equal(0, user.SpendCoin(15));
    }

    [Fact]
    public void SlotsOpenByPriorityThreeAtATimeAGroupAfterItsFirstSlotAndADemolitionAlone()
    {
        Engine.Reset();
        GameObject tutorialGo = new GameObject("TutorialManager");
        // Unity runs no Awake for a component added while its object is inactive, so the instance
        // is set by hand.
        tutorialGo.SetActive(false);
        TutorialManager.Instance = tutorialGo.AddComponent<TutorialManager>();
        UIEpisodeDataContainer container = new GameObject("EpisodeDataContainer").AddComponent<UIEpisodeDataContainer>();

        // Episode 2-1: a group of two (priority_1 1), three single slots, the fourth a demolition.
        EpisodeData episode = ScriptableObject.CreateInstance<EpisodeData>();
        // Each tuple is (priority_1, priority_2, slotCategory) for the slot at that index.
        var p = new[] { (1, 0, 0), (1, 1, 0), (2, 0, 0), (3, 0, 0), (4, 0, 1), (5, 0, 0) };
        for (int i = 0; i < p.Length; i++)
        {
            DecorationItemSlot slot = ScriptableObject.CreateInstance<DecorationItemSlot>();
            // For example, the first slot's ID is 1002101.
            slot.slotID = 10021 * 100 + i + 1;
            (slot.priority_1, slot.priority_2, slot.slotCategory) = (p[i].Item1, p[i].Item2, (byte)p[i].Item3);
            episode.Add(slot);
        }
        Example.Ui.Set(container, "episodeData", episode);
        List<int> Open()
        {
            // UpdateSlotPriority is private and takes no arguments, and it is recomputed before
            // each query so that updated progress counts.
            typeof(UIEpisodeDataContainer).GetMethod("UpdateSlotPriority", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(container, null);
            return episode.listDecorationSlots.Where(s => container.AbleToBePlaced(s.slotID)).Select(s => s.SlotIndex).ToList();
        }

        // Only the group's first slot (0) opens, alongside the singles 2 and 3, which makes three.
        Assert.Equal(new[] { 0, 2, 3 }, Open());
        episode.UpdateProgressSlotData(0, 0);
        // With slot 0 chosen, its group partner 1 opens and three remain open.
        Assert.Equal(new[] { 1, 2, 3 }, Open());
        episode.UpdateProgressSlotData(1, 0);
        episode.UpdateProgressSlotData(2, 0);
        episode.UpdateProgressSlotData(3, 0);
        // With 0 to 3 done, the demolition (4) opens alone and 5 waits behind it.
        Assert.Equal(new[] { 4 }, Open());
        // Any stored value, here 99, counts as chosen, and then slot 5 opens.
        episode.UpdateProgressSlotData(4, 99);
        Assert.Equal(new[] { 5 }, Open());
    }

    [Fact]
    public void AnEpisodeIsDoneWhenEverySlotIsChosenAndThenTheNextOneOpens()
    {
        Engine.Reset();
        // Two episodes in the JSON, with three and two slots, all set to -1.
        EpisodeProgressContainer progress = JsonUtility.FromJson<EpisodeProgressContainer>(
            "{\"currentEpisodeCode\":10011,\"lastEpisodeCode\":10011,\"episodeProgressInfo\":[" +
            "{\"episodeCode\":10011,\"selectedSlotItems\":[-1,-1,-1]},{\"episodeCode\":10012,\"selectedSlotItems\":[-1,-1]}]}");
        EpisodeProgressInfo hometown = progress.CurrentEpisodeProgressInfo;

        hometown.UpdateSlotItem(0, 2);
        // Item 0 counts as a choice; with one slot still -1, there is no epilogue yet.
        hometown.UpdateSlotItem(1, 0);
        Assert.False(progress.IsAbleToPlayEpilogueCutscene());
        hometown.UpdateSlotItem(2, 1);
        Assert.True(hometown.IsClear());
        Assert.True(progress.IsAbleToPlayEpilogueCutscene());
        // Once marked as played, the epilogue is not offered again.
        progress.SetAsPlayedEpilogueCutscene();
        Assert.False(progress.IsAbleToPlayEpilogueCutscene());

        // The move updates both the current and the last episode code.
        Assert.True(progress.MoveToNextEpisode());
        Assert.Equal(10012, progress.currentEpisodeCode);
        Assert.Equal(10012, progress.lastEpisodeCode);
        // 10012 is the last entry in the list, so there is nowhere further to go and the code
        // stays put.
        Assert.False(progress.MoveToNextEpisode());
        Assert.Equal(10012, progress.currentEpisodeCode);
    }

    [Fact]
    public void TheLastSubEpisodeLeadsToTheFirstSubOfTheNextEpisode()
    {
        Engine.Reset();
        EpisodeProgressContainer progress = JsonUtility.FromJson<EpisodeProgressContainer>(
            "{\"currentEpisodeCode\":10012,\"lastEpisodeCode\":10012,\"episodeProgressInfo\":[" +
            "{\"episodeCode\":10011},{\"episodeCode\":10012},{\"episodeCode\":10021},{\"episodeCode\":10022}]}");
        // After sub-episode 10012 comes 10021, the first sub-episode of the next episode in the
        // list.
        Assert.True(progress.MoveToNextEpisode());
        Assert.Equal(10021, progress.currentEpisodeCode);
    }
}
