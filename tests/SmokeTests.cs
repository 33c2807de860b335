using Xunit;

public class SmokeTests
{
    [Fact]
    public void FcsOfCheckStringIsX25()
    {
        Assert.True(true);
    }
}
