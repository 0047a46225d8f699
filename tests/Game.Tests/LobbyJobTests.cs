/*
 * Drives the lobby through scripted player input and checks what each button, key and timer does.
 * Each test starts a GameRun through LobbyRun, mostly after the first-slot tutorial, and sends
 * steps with Do. It then matches the returned screen text by line prefixes such as "popup",
 * "button" and "slot", and also reads static state in DataManager, AudioController and the other
 * singletons. Some tests also read the saved files in the run's data directory or the requests the
 * local server recorded. Two helpers at the end parse the screen for the tutorial step and the
 * life timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The lobby's jobs, each started by a button or key in the lobby that example/ builds.
public class LobbyJobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so Forget runs once
    /// after every test here, including one whose assertion failed.
    /// </summary>
    public void Dispose() => LobbyRun.Forget();

    [Fact]
    public void OptionTogglesSetTheAudioVolumesAndAreSavedAndTheExitButtonQuits()
    {
        using var run = LobbyRun.AfterTutorial();
        // Do returns the screen as text after its last step; the assertions look for whole labels
        // inside it.
        string screen = run.Do("click OptionButton");
        Assert.Contains("popup OptionPopup", screen);
        Assert.Contains("button SFXOnButton", screen);

        // Each toggle swaps its button for the opposite one, sets that category's volume to 0 and
        // clears the matching saved option.
        screen = run.Do("click SFXOnButton", "click BGMOnButton");
        Assert.Contains("button SFXOffButton", screen);
        Assert.Contains("button BGMOffButton", screen);
        Assert.Equal(0f, AudioController.CategoryVolumes["SFX"]);
        Assert.Equal(0f, AudioController.CategoryVolumes["BGM"]);
        Assert.False(DataManager.GameInfo.Option_SFX);
        Assert.False(DataManager.GameInfo.Option_BGM);

        // Turning music back on restores the BGM volume to 100 and the title track is current
        // again.
        run.Do("click BGMOffButton");
        Assert.Equal(100f, AudioController.CategoryVolumes["BGM"]);
        Assert.Equal("BGM_Title", AudioController.CurrentMusic);

        // Quitting must leave the saved game info file holding the final state, music on and
        // effects off, in its JSON form.
        run.Do("click ExitGameButton");
        Assert.True(Engine.QuitRequested);
        string saved = File.ReadAllText(Path.Combine(run.DataDir, "cacheGameInfo.dat"));
        Assert.Contains("\"Option_BGM\":true", saved);
        Assert.Contains("\"Option_SFX\":false", saved);
    }

    [Fact]
    public void TheSavedEffectsSettingAndNotTheMusicSettingMutesTheEffectsAtStart()
    {
        // Only the two options are written before the run starts, so the run begins from exactly
        // this saved state.
        string dir = GameRun.NewDataDir();
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "cacheGameInfo.dat"), "{\"Option_BGM\":true,\"Option_SFX\":false}");
        using var run = LobbyRun.Fresh(dataDir: dir);
        // After the title has had 3 s to load, the effects are muted while the music still plays,
        // so each saved setting is applied on its own.
        run.Do("wait 3");
        Assert.Equal(0f, AudioController.CategoryVolumes["SFX"]);
        Assert.Equal("BGM_Title", AudioController.CurrentMusic);
    }

    [Fact]
    public void OutOfLivesTheTimerRunsAndStartingALevelOffersFiveLives()
    {
        using var run = LobbyRun.AfterTutorial();
        LifeInfo life = DataManager.UserInfo.lifeData;
        life.life_count = 0;
        life.remainTime = 1800;
        // The last update is stamped now, so the timer read after the focus round trip is at most
        // 1800 s and only a few seconds less.
        life.UpdateLastDate();
        // Coming back to the app recounts the lives.
        string screen = run.Do("focus off", "focus on");
        Assert.Contains("LifeCount: 0", screen);
        Assert.Contains("button AddLifeButton", screen);
        // The timer text is minutes:seconds; for example, 29:58 becomes 1798.
        int timer = LifeTimeSeconds(screen);
        Assert.InRange(timer, 1795, 1800);
        // A 60 s wait must lower the timer by 59 to 61 s, which leaves a second of rounding either
        // way.
        Assert.InRange(timer - LifeTimeSeconds(run.Do("wait 60")), 59, 61);

        // Registered less than a day ago: the lives are free.
        screen = run.Do("click LevelStartButton");
        Assert.Contains("popup BonusLifePopup", screen);
        Assert.Contains("button ClaimButton", screen);
        Assert.DoesNotContain("AdRewardButton", screen);
        // Claiming refills to five lives and goes straight on to the level start popup.
        screen = run.Do("click ClaimButton", "wait 1");
        Assert.Contains("LifeCount: 5", screen);
        Assert.Contains("popup LevelStartPopup", screen);
        run.Do("click CloseButton");

        // Registered a day ago: the popup offers an ad, which the stand-in never has ready.
        life.life_count = 0;
        // Moving the registration back 25 hours puts it past one day, which switches the bonus
        // popup from the free claim to the ad offer.
        DataManager.UserInfo.regDate -= 25 * 3600;
        screen = run.Do("wait 1", "click AddLifeButton");
        Assert.Contains("button AdRewardButton", screen);
        Assert.DoesNotContain("ClaimButton", screen);
        screen = run.Do("click AdRewardButton", "wait 1");
        // No "Show" reaches the rewarded ads log, yet the lives are still refilled to five.
        Assert.DoesNotContain("Show", AdService.RewardedAds.Log);
        Assert.Contains("LifeCount: 5", screen);
    }

    [Fact]
    public void StarterPackAndGemStoreShowTheirOffersAndAnUnpaidPurchaseGrantsNothing()
    {
        // A returning player at level 24, unknown to the server: the saved user is what the lobby reads.
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The shipped user file is the starting point, and three regex edits turn it into the
        // returning player.
        string user = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "cacheUserInfo.dat"));
        // The " *" accepts any run of spaces after the colon, so the edit works whether or not the
        // file is spaced.
        string level24 = Regex.Replace(user, "\"current_game_level\": *1,", "\"current_game_level\": 24,");
        // A tutorial list of [5] marks the first-slot tutorial as done, the same value the
        // tutorial test finds saved.
        level24 = Regex.Replace(level24, "\"tutorialProgressList\": *\\[\\]", "\"tutorialProgressList\": [5]");
        level24 = level24.Replace("\"ca_uid\": \"\"", "\"ca_uid\": \"local1\"");
        // This only proves that at least one edit matched; a file laid out so that none match
        // fails here rather than further on.
        Assert.NotEqual(user, level24);
        File.WriteAllText(Path.Combine(dir, "cacheUserInfo.dat"), level24);
        // The billing log is static, so entries from earlier tests must be cleared before the
        // unpaid-purchase checks below.
        BillingService.Log.Clear();

        using var run = LobbyRun.Fresh(dataDir: dir);
        string screen = run.ToLobby();
        Assert.Contains("popup PopUpStaterPack", screen);
        Assert.Contains("StarterPackTime: 59m", screen);
        Assert.Contains("StarterPackButtonTime: 59m", screen);
        // The item list is indexed by IID minus one.
        int hammers = DataManager.UserInfo.myInfo.myItemList[GameDefine.HAMMER_IID - 1].item_cnt;

        // An unpaid purchase leaves the popup up, keeps the pack unbought and grants no hammers.
        screen = run.Do("click BuyButton");
        Assert.Contains("Purchase starter_pack unpaid", BillingService.Log);
        Assert.Contains("popup PopUpStaterPack", screen);
        Assert.Equal(0, DataManager.UserInfo.statisticInfo.boughtStartPack);
        Assert.Equal(hammers, DataManager.UserInfo.myInfo.myItemList[GameDefine.HAMMER_IID - 1].item_cnt);

        // Closed, it stays offered by the lobby button with the same countdown.
        screen = run.Do("click CloseButton", "click CutsceneNext", "click CutsceneNext", "wait 1");
        Assert.DoesNotContain("popup", screen);
        Assert.Contains("button StarterPackButton", screen);
        Assert.Contains("popup PopUpStaterPack", run.Do("click StarterPackButton"));
        run.Do("click CloseButton");

        // Each gem pack shows its price on its own labelled line.
        screen = run.Do("click JewelShopButton");
        Assert.Contains("popup PopUpJewelStore", screen);
        Assert.Contains("Price60: $0.99", screen);
        Assert.Contains("Price150: $1.99", screen);
        Assert.Contains("Price500: $4.99", screen);
        Assert.Contains("Price1300: $9.99", screen);
        // The unpaid 500-gem purchase leaves the store open with its button, gives no cash and
        // does not mark a paying user.
        screen = run.Do("click Buy500");
        Assert.Contains("Purchase jewel_500 unpaid", BillingService.Log);
        Assert.Contains("popup PopUpJewelStore", screen);
        Assert.Contains("button Buy500", screen);
        Assert.Equal(0, DataManager.UserInfo.myInfo.cash);
        Assert.Equal(0, DataManager.UserInfo.statisticInfo.isPaymentUser);
    }

    [Fact]
    public void OfflineTheGemStoreButtonShowsTheConnectionLostPopup()
    {
        // Without a server, opening the gem store shows the connection-lost popup instead of the
        // store.
        using var run = SaveTests.FirstStartToLobby(withServer: false);
        string screen = run.Do("click JewelShopButton");
        Assert.Contains("popup PopUpConnectionLost", screen);
        Assert.DoesNotContain("PopUpJewelStore", screen);
    }

    [Fact]
    public void TheBackKeyClosesTheTopmostPopupOrWindowAndOpensTheOptionsWhenNoneIsUp()
    {
        using var run = LobbyRun.AfterTutorial();
        // With nothing up, escape opens the options, and a second escape closes them again.
        Assert.Contains("popup OptionPopup", run.Do("key escape"));
        Assert.DoesNotContain("popup", run.Do("key escape"));

        // The episode select window is closed by escape just as a popup is.
        Assert.Contains("EpisodeSelectTitle", run.Do("click EpisodeSelectButton"));
        Assert.DoesNotContain("EpisodeSelectTitle", run.Do("key escape"));

        // SlotIcon finds the Fence icon's label on the current screen, and DragToDrop reads the
        // drop position from the screen that the tap produced.
        string screen = run.Do("click " + LobbyRun.SlotIcon(run.Player.Screen(), "Fence"));
        screen = run.Do("drag " + LobbyRun.DragToDrop(screen));
        Assert.Contains("button ConfirmButton", screen);
        // Escape during placement cancels it: the confirm button goes, the Fence icon is active
        // again and no options popup opens.
        screen = run.Do("key escape");
        Assert.DoesNotContain("ConfirmButton", screen);
        Assert.StartsWith("slot Fence: IconActivated", LobbyRun.SlotLine(screen, "Fence"));
        Assert.DoesNotContain("popup", screen);
    }

    [Fact]
    public void TheBackKeyRunsTheHandlerLeftWhenAnotherOfTheSameObjectIsRemoved()
    {
        using var run = LobbyRun.AfterTutorial();
        string ran = "";
        // Both lambdas capture the same local, so they share one closure object as their Target
        // and differ only in Method; RemoveEvent must tell them apart.
        Action first = () => ran += "first", second = () => ran += "second";
        BackButtonHandler.Instance.RegisterEvent(first);
        BackButtonHandler.Instance.RegisterEvent(second);
        BackButtonHandler.Instance.RemoveEvent(first);
        // Only the remaining handler runs, so ran holds "second" and never "first".
        run.Do("key escape");
        Assert.Equal("second", ran);
    }

    [Fact]
    public void APopupShownWhileAnotherAnimatesOutKeepsTheBackgroundAndPlaysInOnce()
    {
        using var run = LobbyRun.AfterTutorial();
        // The options closed and the level start tapped within the 0.2 s the options take to go out.
        run.Do("click OptionButton", "wait 1");
        // Close and OnLevelStart are called with no wait between them, so the level start popup is
        // asked for while the options are still going out.
        PopupManager.Instance.GetActivePopup().Close();
        UnityEngine.Object.FindObjectOfType<LobbyScene>().OnLevelStart();
        Assert.Contains("popup LevelStartPopup", run.Do("wait 1"));
        // The shared background stays on even though the outgoing popup was the one that turned it
        // on.
        Assert.True(PopupLibrary.Instance.PopupBackground.enabled);
        Assert.True(PopupManager.Instance.AreThereActivePopups);

        // Two shown in one frame: the first goes out at once, the second plays in once, fully in after 0.3 s.
        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.OptionPopup);
        GameObject shown = PopupManager.Instance.ShowPopup(PopupLibrary.Instance.OptionPopup);
        // 0.4 s is past the 0.3 s that the in animation takes, so every collider, including those
        // on inactive children (the true argument), must be enabled.
        run.Do("wait 0.4");
        Assert.All(shown.GetComponentsInChildren<Collider2D>(true), c => Assert.True(c.enabled));
    }

    [Fact]
    public void EpisodeSelectShowsTheOpenAndLockedEpisodesAndChoosingAnOpenOneSwitchesTheLobbyToIt()
    {
        using var run = LobbyRun.AfterTutorial();
        string screen = run.Do("click EpisodeSelectButton");
        Assert.Contains("EpisodeTitle: Rebuild Hometown", screen);
        Assert.Contains("EpisodeTitle: Revitalize Theme Park", screen);
        Assert.Contains("image EpisodeLocked", screen);
        Assert.Contains("button EnterEpisode", screen);

        // Turning to the locked theme park leaves nothing to enter.
        screen = run.Do("click EpisodeCard#2", "wait 1");
        Assert.DoesNotContain("EnterEpisode", screen);
        // Going back to card #1 and entering it closes the window and sends an episode move with
        // code 10011.
        screen = run.Do("click EpisodeCard#1", "wait 1", "click EnterEpisode", "wait 1");
        Assert.DoesNotContain("EpisodeSelectTitle", screen);
        // The front door still shows the item 2 picked in the tutorial, at price 10.
        Assert.StartsWith("slot Front door: ItemSelected price 10 item 2", LobbyRun.SlotLine(screen, "Front door"));
        Assert.StartsWith("slot Fence: IconActivated", LobbyRun.SlotLine(screen, "Fence"));
        Assert.Contains(run.Server.Received, r => r.StartsWith("POST /episode/move") && r.Contains("\"episodeCode\":10011"));
    }

    [Fact]
    public void DecoratingPaysForEachSlotSavesTheChoiceAndOpensTheNextSlotsUntilTheCoinsRunShort()
    {
        using var run = LobbyRun.AfterTutorial();
        // 30 coins pays for the fence (10) and the mailbox (15) but not the bench (20): 30 → 20 →
        // 5.
        DataManager.UserInfo.myInfo.coin = 30;

        string screen = run.Decorate("Fence", 3);
        Assert.StartsWith("slot Fence: ItemSelected price 10 item 3", LobbyRun.SlotLine(screen, "Fence"));
        Assert.Contains("CoinCount: 20", screen);
        // Index 0 of the saved slot list is the fence, and it holds item 3.
        Assert.Equal(3, DataManager.EpisodeProgress.CurrentEpisodeProgressInfo.GetSlotItemList()[0]);
        Assert.Contains(run.Server.Received, r => r.StartsWith("POST /episode/save") && r.Contains("\"itemID\":10011013"));
        // Finishing the fence opens the next slot, the flower bed.
        Assert.StartsWith("slot Flower bed: IconActivated", LobbyRun.SlotLine(screen, "Flower bed"));

        screen = run.Decorate("Mailbox");
        Assert.StartsWith("slot Mailbox: ItemSelected price 15 item 1", LobbyRun.SlotLine(screen, "Mailbox"));
        Assert.Contains("CoinCount: 5", screen);
        Assert.StartsWith("slot Lamp post: IconActivated", LobbyRun.SlotLine(screen, "Lamp post"));

        // 20 coins for the bench: the drop is refused and the slot waits for its drop again.
        screen = run.Decorate("Bench");
        Assert.DoesNotContain("ConfirmButton", screen);
        Assert.StartsWith("slot Bench: IconSelectConfirm price 20", LobbyRun.SlotLine(screen, "Bench"));
        Assert.Equal(5, DataManager.UserInfo.myInfo.coin);
        // The bench's entry stays -1, the value an unchosen slot holds.
        Assert.Equal(-1, DataManager.EpisodeProgress.CurrentEpisodeProgressInfo.GetSlotItemList()[2]);
    }

    [Fact]
    public void ADemolitionSlotConfirmsAtOnceAndSavesTheDemolitionItem()
    {
        using var run = LobbyRun.AfterTutorial();
        // The Fence slot in the scene's slot data is switched to the Demolition category before it
        // is decorated.
        UnityEngine.Object.FindObjectOfType<UIEpisodeDataContainer>().mySlotList.Single(s => s.MySlotInfo.itemName == "Fence")
            .MySlotInfo.slotCategory = (byte)SlotCategoryEnum.Demolition;
        run.Decorate("Fence");
        // The waits and the click let the demolition's cutscene play out before the saved list is
        // read.
        run.Do("wait 2", "click CutsceneNext", "wait 2");
        // The fence's saved entry is 100, the demolition item, rather than a picture number.
        Assert.Equal(100, DataManager.EpisodeProgress.CurrentEpisodeProgressInfo.GetSlotItemList()[0]);
    }

    [Fact]
    public void DecoratingEverySlotPlaysTheEpilogueGrantsTheRewardAndOpensTheNextEpisode()
    {
        using var run = LobbyRun.AfterTutorial();
        string screen = null;
        // These are the 17 hometown slots left after the front door, in an order where Decorate
        // finds each one open when it is reached.
        foreach (string slot in new[] { "Fence", "Mailbox", "Bench", "Flower bed", "Lamp post", "Well", "Garden path", "Swing",
                     "Tree", "Pond", "Bird house", "Porch", "Windows", "Roof", "Chimney", "Shed", "Gate" })
            screen = run.Decorate(slot);
        // The last slot's screen carries the epilogue message.
        Assert.Contains("Message: It looks wonderful! Thank you!", screen);

        screen = run.Do("click CutsceneNext", "wait 3");
        Assert.Contains("popup EpisodeRewardPopup", screen);
        int coins = DataManager.UserInfo.myInfo.coin;
        screen = run.Do("click ClaimButton", "wait 1");
        // The reward is 100 coins plus an hour of unlimited lives, which reads between 3590 and
        // 3600 s.
        Assert.Equal(coins + 100, DataManager.UserInfo.myInfo.coin);
        Assert.InRange(Singleton<LifeSystem>.Instance.UnlimitedLifeTimeLeft, 3590, 3600);
        Assert.Contains("image EpisodeComplete", screen);
        Assert.DoesNotContain("EpisodeLocked", screen);

        // Entering the next episode plays its opening message, opens its first slot and makes
        // 10012 current.
        screen = run.Do("click EnterEpisode", "wait 2");
        Assert.Contains("Message: The theme park is closed. Let's bring the visitors back!", screen);
        Assert.StartsWith("slot Ticket booth: IconActivated", LobbyRun.SlotLine(screen, "Ticket booth"));
        Assert.Equal(10012, DataManager.EpisodeProgress.currentEpisodeCode);
    }

    [Fact]
    public void CutscenesAdvanceOnClickAndTheBlueprintClosesItselfAfterFourSeconds()
    {
        using var run = LobbyRun.Fresh();
        string screen = run.ToLobby();
        Assert.Contains("SpeakerName: Coco", screen);
        Assert.Contains("Message: Our hometown burned down... Let's rebuild it together!", screen);
        // Each click advances the prologue by one line and changes the speaker.
        screen = run.Do("click CutsceneNext");
        Assert.Contains("SpeakerName: Kiki", screen);
        Assert.Contains("Message: Drag the icon onto the spot to build there.", screen);
        screen = run.Do("click CutsceneNext", "wait 1");
        Assert.DoesNotContain("CutsceneNext", screen);
        // Front door with item 2 is the tutorial's slot, so the blueprint can be opened next.
        run.Decorate("Front door", 2);

        // The blueprint hides the lobby bars, which is why OptionButton is gone.
        screen = run.Do("click BluePrintButton");
        Assert.Contains("image Back Img_episode_1-1_blueprint", screen);
        Assert.DoesNotContain("button OptionButton", screen);
        Assert.Contains("button BluePrintClose", run.Do("wait 3"));
        screen = run.Do("wait 2.5");
        // The lobby's own BluePrintButton label is removed first, so only lines from the blueprint
        // view can match.
        Assert.DoesNotContain("BluePrint", screen.Replace("button BluePrintButton", ""));
        Assert.Contains("button OptionButton", screen);
    }

    [Fact]
    public void ANewPlayersFirstEpisodePlaysThePrologueThenGuidesTheFirstSlotStepByStepAndSavesTheTutorialDone()
    {
        using var run = LobbyRun.Fresh();
        string screen = run.ToLobby();
        Assert.Contains("button CutsceneNext", screen);
        // The tutorial is not in progress while the prologue is still showing.
        Assert.False(TutorialManager.Instance.IsTutorialInProgress);

        screen = run.Do("click CutsceneNext", "click CutsceneNext", "wait 1");
        Assert.True(TutorialManager.Instance.IsTutorialInProgress);
        Assert.Equal("Step0", TutorialStep());
        Assert.StartsWith("slot Front door: IconActivated", LobbyRun.SlotLine(screen, "Front door"));
        // The closed-slots line lists Fence as #1 while the tutorial holds everything but the
        // front door.
        Assert.Contains("slots not open: Fence #1,", screen);
        // During the tutorial, escape does not open the options.
        Assert.DoesNotContain("popup", run.Do("key escape"));

        screen = run.Do("click SlotIcon");
        Assert.Equal("Step2", TutorialStep());
        screen = run.Do("drag " + LobbyRun.DragToDrop(screen));
        Assert.Equal("Step4", TutorialStep());
        // Cancel is refused during the tutorial, so the confirm button stays.
        run.Do("click CancelButton");
        Assert.Contains("button ConfirmButton", run.Player.Screen());
        run.Do("click ConfirmButton", "wait 2");
        Assert.Equal("Step5", TutorialStep());
        // At Step5 the tutorial is not yet recorded as done.
        Assert.DoesNotContain(Enum_TutorialCode.FirstSlot, DataManager.UserInfo.tutorialProgressList);

        run.Do("click CutsceneNext", "wait 2");
        Assert.False(TutorialManager.Instance.IsTutorialInProgress);
        Assert.Null(TutorialStep());
        Assert.Contains(Enum_TutorialCode.FirstSlot, DataManager.UserInfo.tutorialProgressList);
        // Losing focus writes the user file, where the finished tutorial appears as [5].
        run.Do("focus off");
        Assert.Contains("\"tutorialProgressList\":[5]", File.ReadAllText(Path.Combine(run.DataDir, "cacheUserInfo.dat")));
    }

    // The tutorial step shown now (the active child of Tutorial_FirstSlot), or null.
    static string TutorialStep()
    {
        // A missing Tutorial_FirstSlot means no tutorial is shown, so the result is null.
        Tutorial_FirstSlot tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_FirstSlot>();
        if (tutorial == null)
            return null;
        // The children are scanned in transform order and the first active one's name is taken,
        // for example "Step2".
        return Enumerable.Range(0, tutorial.transform.childCount).Select(i => tutorial.transform.GetChild(i).gameObject)
            .Where(g => g.activeSelf).Select(g => g.name).FirstOrDefault();
    }

    static int LifeTimeSeconds(string screen)
    {
        // Multiline makes ^ and $ match each line, so only a line that is exactly "LifeTime: m:s"
        // counts.
        Match m = Regex.Match(screen, @"^LifeTime: (\d+):(\d+)$", RegexOptions.Multiline);
        Assert.True(m.Success, "no life timer in:\n" + screen);
        // Minutes times 60 plus seconds; for example, 30:00 gives 1800.
        return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
    }
}
