using System.Collections.Generic;
using System.Linq;
using Xunit;

// Issue 8, start boosters: the level start slide's boost and StartItemController.
public class StartBoosterTests
{
    static List<SpecialBlock> Specials() =>
        Singleton<MapDataManager>.Instance.GetAllSlots().Select(s => s.getBlock()).OfType<SpecialBlock>().ToList();

    static int[] StartItems => Singleton<IngameDataStorage>.Instance.UseStartItems;

    // Into the level until the start slide is in, the user's level raised to where the boost is
    // offered (23; the shipped levels stop at 14, the offer reads only the user's level).
    static string ToSlide(GameRun run)
    {
        run.Do("click LevelStartButton");
        DataManager.UserInfo.myInfo.current_game_level = 23;
        return run.Do("click PlayButton", "wait 1");
    }

    [Fact]
    public void TheBoostForFiveGemsPlacesABoosterOnTheBoardAfterTheFirstDrop()
    {
        using var run = GameRun.AtLevel(6, HardItemTests.Gems(5));
        Assert.Contains("button BoostByJewelButton", ToSlide(run));

        string closed = run.Do("click BoostByJewelButton");
        Assert.DoesNotContain("popup", closed);
        Assert.Equal(0, DataManager.UserInfo.myInfo.cash);
        int boost = StartItems[0];
        Assert.InRange(boost, 5, 7);
        Assert.Empty(Specials());

        Assert.Contains("input open", run.Do("wait 3"));
        SpecialBlock placed = Assert.Single(Specials());
        var expected = new Dictionary<int, System.Type>
        {
            { (int)START_BLOCK_TYPE.ROCKET, typeof(BlockRocket) },
            { (int)START_BLOCK_TYPE.TNT, typeof(BlockTNT) },
            { (int)START_BLOCK_TYPE.WILD, typeof(BlockUFO) },
        };
        Assert.IsType(expected[boost], placed);
    }

    [Fact]
    public void ShortOfGemsTheBoostIsRefusedAndTheGemStoreOfferedWhileTheAdBoostIsGranted()
    {
        using var run = GameRun.AtLevel(6, HardItemTests.Gems(4));
        ToSlide(run);

        // The gem store opens over the slide, and closing it brings the slide back.
        string refused = run.Do("click BoostByJewelButton", "wait 1");
        Assert.Contains("popup PopUpLevelStartSlidePopUp (waiting)", refused);
        Assert.Contains("popup PopUpJewelStore\n", refused);
        Assert.Contains("button Buy60\n", refused);
        Assert.Equal(4, DataManager.UserInfo.myInfo.cash);
        Assert.Equal(new[] { 0, 0, 0 }, StartItems);
        Assert.Contains("button BoostByADButton\n", run.Do("click CloseButton", "wait 1"));

        // No ad is ever ready, and the boost is granted anyway.
        run.Do("click BoostByADButton");
        Assert.InRange(StartItems[0], 5, 7);
        Assert.Equal(4, DataManager.UserInfo.myInfo.cash);
        Assert.Contains("input open", run.Do("wait 1", "click TapToClose", "wait 3"));
        Assert.Single(Specials());
    }

    [Fact]
    public void EachStartItemCodePlacesItsOwnBooster()
    {
        using var run = GameRun.AtLevel(6, HardItemTests.Gems(0));
        run.Do("click LevelStartButton", "click PlayButton");
        Singleton<IngameDataStorage>.Instance.UseStartItems = new[] { 5, 6, 7 };
        run.Do("wait 2", "click TapToClose", "wait 3");

        List<SpecialBlock> specials = Specials();
        Assert.Equal(3, specials.Count);
        Assert.Single(specials.OfType<BlockRocket>());
        Assert.Single(specials.OfType<BlockTNT>());
        Assert.Single(specials.OfType<BlockUFO>());
    }
}
