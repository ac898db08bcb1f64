using Xunit;

public class SmokeTest
{
    [Fact]
    public void StartsAtHome()
    {
        using (Play play = new Play())
        {
            play.Do("wait 1");
            Assert.Equal("Home", play.State);
        }
    }
}
