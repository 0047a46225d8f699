using Xunit;

// The game's own Max and Min over a selected value.
public class LinqExTests
{
    [Fact]
    public void MaxAndMinAreTheLargestAndSmallestSelectedValuesWhateverTheirSign()
    {
        Assert.Equal(-1, LinqEx.Max(new[] { -3, -1, -2 }, x => x));
        Assert.Equal(1, LinqEx.Min(new[] { 3, 1, 2 }, x => x));
    }
}
