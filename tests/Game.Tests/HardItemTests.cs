/*
 * Tests hard items and the in-level item shop by starting levels from a user JSON edited by Gems
 * or by a lambda. Each test then clicks and taps through GameRun and checks the screen text, the
 * user's item list and the InputController's state. Item numbers start at 1 and map to the user's
 * item list in order, and the level number decides whether items are locked or whether closing the
 * shop offers an ad reward. The starter pack test lets the purchase through BillingService.Paying
 * for its click only. Other tests change a block's spec, or the user's level and payer flag, in
 * memory during the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameRun;

// Issue 8, hard items and the item shop: one test a job through the level scene, then the rules.
public class HardItemTests
{
    // The user's gems and the counts of the first items.
    internal static Action<JObject> Gems(int cash, params int[] counts) => user =>
    {
        // Counts go to the first items in list order, and later items keep the counts in the
        // shipped user file; Gems(40, 0) sets 40 gems and changes only item 1, to none.
        user["myInfo"]["cash"] = cash;
        for (int i = 0; i < counts.Length; i++)
            user["myInfo"]["myItemList"][i]["item_cnt"] = counts[i];
    };

    /// <summary>
    /// Item numbers start at 1, so item 1 is the first entry of the list.
    /// </summary>
    static ItemInfo Item(int iid) => DataManager.UserInfo.myInfo.myItemList[iid - 1];
    /// <summary>
    /// ITEM while an item is selected and waiting for a tap, DEFAULT otherwise.
    /// </summary>
    static INPUT_STATE Input => Singleton<GameManager>.Instance.getController<InputController>().CurrentState;

    [Fact]
    public void ASelectedItemBreaksTheTappedCellAndCostsOneWhileTappingItAgainCancelsIt()
    {
        using var run = InLevel(6, Gems(0));

        Assert.Contains("image Item1Selected", run.Do("click Item1Button"));
        Assert.Equal(INPUT_STATE.ITEM, Input);
        string cancelled = run.Do("click Item1Button");
        Assert.DoesNotContain("Item1Selected", cancelled);
        // With Gems(0) item 1 keeps its shipped count of 3, and cancelling spends none of it.
        Assert.Contains("Item1Count: 3", cancelled);
        Assert.Equal(INPUT_STATE.DEFAULT, Input);

        run.Do("click Item1Button");
        // The block one row higher is kept so that after the tap it can be found in the broken
        // cell, showing the cell was cleared and refilled from above.
        Block above = Slot(4, 5).getBlock();
        string used = run.Do("tap 4 4", "wait 1");
        Assert.Same(above, Slot(4, 4).getBlock());
        // One use costs one: 3 becomes 2, on the screen and in the user data alike.
        Assert.Contains("Item1Count: 2", used);
        Assert.DoesNotContain("Item1Selected", used);
        Assert.Equal(2, Item(1).item_cnt);
        Assert.Equal(INPUT_STATE.DEFAULT, Input);
    }

    [Fact]
    public void WithNoneLeftTheButtonOpensTheShopWhereABundleCostsGemsOrIsRefusedWhenShort()
    {
        using var run = InLevel(6, Gems(40, 0));

        string shop = run.Do("click Item1Button", "wait 1");
        Assert.Contains("popup PopUpIngameItemShop", shop);
        Assert.Contains("ItemName: Hammer", shop);
        // Bundle 2 gives 5 hammers for 45 gems, more than the 40 this user has.
        Assert.Contains("Bundle2Count: X5\n  Bundle2Price: 45", shop);

        // Short of gems: the gem store opens over the shop, and closing it brings the shop back.
        string refused = run.Do("click Buy2", "wait 1");
        // Refused: cash stays at 40 and the count at 0, and the shop waits under the gem store.
        Assert.Equal(40, DataManager.UserInfo.myInfo.cash);
        Assert.Equal(0, Item(1).item_cnt);
        Assert.Contains("popup PopUpIngameItemShop (waiting)", refused);
        Assert.Contains("popup PopUpJewelStore\n", refused);
        Assert.Contains("button Buy60\n", refused);
        Assert.Contains("popup PopUpIngameItemShop\n", run.Do("click CloseButton", "wait 1"));

        string bought = run.Do("click Buy1", "wait 1");
        // Bundle 1 costs 30 gems and gives 3: cash goes from 40 to 10 and the count from 0 to 3,
        // and the shop closes.
        Assert.Equal(10, DataManager.UserInfo.myInfo.cash);
        Assert.Equal(3, Item(1).item_cnt);
        Assert.Contains("Item1Count: 3", bought);
        Assert.DoesNotContain("popup", bought);
    }

    [Fact]
    public void TheBombHitsEachCellOfTheFiveByFiveAroundTheChosenCellOnceTheCentreIncluded()
    {
        using var run = InLevel(6, Gems(0));
        // Columns and rows 2 to 6 give the 25 cells of the 5 × 5 square centred on (4, 4), which
        // is where the bomb is tapped.
        var cells = (from col in Enumerable.Range(2, 5) from row in Enumerable.Range(2, 5) select (col, row)).ToList();
        foreach (var (col, row) in cells)
            Slot(col, row).ChangeBlock(Singleton<BlockFactory>.Instance.GetBlock("ow3"));

        run.Do("click Item2Button", "tap 4 4", "wait 2");
        Assert.All(cells, c => Assert.Equal(2, ((BlockWood)At(c.col, c.row)).GetHP()));
    }

    [Fact]
    public void ABundleBoughtClosesOnlyItsOwnShopOnce()
    {
        using var run = InLevel(6, Gems(100, 0, 0));
        // The item 2 shop is opened and closed first, so the later purchase happens with an
        // earlier shop already gone through.
        run.Do("click Item2Button", "wait 1", "click CloseButton", "wait 1");
        var errors = new List<string>();
        // Added after that first shop closed, so only errors from the later purchase are counted.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };

        string bought = run.Do("click Item1Button", "wait 1", "click Buy1", "wait 1");
        Assert.Equal(3, Item(1).item_cnt);
        Assert.DoesNotContain("popup", bought);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheStarterPackPaidForAddsTwoHammersTwoBombsAndGems()
    {
        // Offered in the lobby to a user who once bought moves.
        using var run = AtLevel(6, user =>
        {
            user["myInfo"]["cash"] = 10;
            user["statisticInfo"]["boughtMove"] = 1;
        });
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopUpStaterPack>());

        // Paying is static, so it is turned back off in finally even when the click fails, and
        // later tests do not inherit it.
        BillingService.Paying = true;
        try
        {
            run.Do("click BuyButton", "wait 1");
        }
        finally
        {
            BillingService.Paying = false;
        }

        // The first two items go from 3 to 5 and the others stay at 3; cash goes from 10 to 120,
        // so the pack adds 110 gems.
        Assert.Equal(new[] { 5, 5, 3, 3 }, DataManager.UserInfo.myInfo.myItemList.ConvertAll(i => i.item_cnt));
        Assert.Equal(120, DataManager.UserInfo.myInfo.cash);
        Assert.Equal(1, DataManager.UserInfo.statisticInfo.boughtStartPack);
        run.Do("click CutsceneNext", "click CutsceneNext", "wait 2");
        string level = run.ToLevel();
        Assert.Contains("Item1Count: 5", level);
        Assert.Contains("Item2Count: 5", level);
    }

    [Fact]
    public void AnItemActsOnlyOnBlocksWhoseSpecListsIt()
    {
        using var run = InLevel(6, Gems(0));
        Block block = Slot(4, 4).getBlock();
        // This block's spec now allows items 2 to 4 only, so the hammer, item 1, must be refused
        // on it.
        block.GetSpecData().AttackEnableHardItemList = new[] { 2, 3, 4 };

        run.Do("click Item1Button");
        string refused = run.Do("tap 4 4", "wait 1");
        Assert.Same(block, Slot(4, 4).getBlock());
        Assert.Contains("image Item1Selected", refused);
        Assert.Equal(3, Item(1).item_cnt);
        // A refused tap keeps the item selected and its count at 3.
        Assert.Equal(INPUT_STATE.ITEM, Input);

        // The neighbour has another block code and so its spec is unchanged, and the same hammer
        // then works there.
        Assert.NotEqual(block.code, Slot(3, 4).getBlock().code);
        run.Do("tap 3 4", "wait 1");
        Assert.Equal(2, Item(1).item_cnt);
    }

    [Fact]
    public void TheLastItemUsedTurnsTheButtonIntoTheShop()
    {
        // The user has exactly one hammer, so a single use empties it.
        using var run = InLevel(6, Gems(0, 1));

        string empty = run.Do("click Item1Button", "tap 4 4", "wait 1");
        Assert.Equal(0, Item(1).item_cnt);
        // With no items left, the plus image replaces the count.
        Assert.Contains("image Item1Plus", empty);
        Assert.DoesNotContain("Item1Count", empty);

        string shop = run.Do("click Item1Button");
        Assert.Contains("popup PopUpIngameItemShop", shop);
        Assert.DoesNotContain("Item1Selected", shop);
    }

    [Fact]
    public void ItemsAreLockedBelowLevelSix()
    {
        // Level 5 is below the unlock level, so even with gems to spare the tap only shows the
        // lock.
        using var run = InLevel(5, Gems(100));

        string screen = run.Do("click Item1Button");
        Assert.Contains("image Item1Locked", screen);
        Assert.DoesNotContain("Item1Count", screen);
        Assert.DoesNotContain("Item1Selected", screen);
        Assert.DoesNotContain("popup", screen);
        Assert.Equal(INPUT_STATE.DEFAULT, Input);
    }

    [Fact]
    public void ClosingTheShopOffersAnAdItemOnlyToNonPayersFromLevelFifty()
    {
        using var run = InLevel(6, Gems(0, 0, 0));
        // The shipped levels stop at 14; the offer reads only the user's level.
        DataManager.UserInfo.myInfo.current_game_level = 50;

        string offer = run.Do("click Item1Button", "wait 1", "click CloseButton", "wait 1");
        // Closing the shop from level 50 on offers an ad reward for item 1.
        Assert.Contains("popup PopUpIngameItemRewardAD", offer);
        Assert.Contains("image RewardItem1", offer);
        string rewarded = run.Do("click WatchAdButton", "wait 1");
        // Watching the ad gives one hammer: 0 becomes 1.
        Assert.Equal(1, Item(1).item_cnt);
        Assert.Contains("Item1Count: 1", rewarded);

        // Marked as a payer, the user gets no offer when the item 2 shop closes, and item 2 stays
        // at 0.
        DataManager.UserInfo.statisticInfo.isPaymentUser = 1;
        string payer = run.Do("click Item2Button", "wait 1", "click CloseButton", "wait 1");
        Assert.DoesNotContain("popup", payer);
        Assert.Equal(0, Item(2).item_cnt);
    }
}
