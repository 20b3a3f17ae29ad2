using System.IO;
using Xunit;

public class ProfileTests : GameTest
{
    [Fact]
    public void FirstStartMakesAndSavesAProfileThatTheNextStartLoads()
    {
        GameHost.Boot();
        PlayerData first = Find<MasterManager>().playerData;
        Assert.Equal(3, first.challenges.Count);
        Assert.True(File.Exists(Path.Combine(dataDir, "PlayerData")));

        GameHost.Boot();
        PlayerData next = Find<MasterManager>().playerData;
        Assert.Equal(first.uuid, next.uuid);
        Assert.Equal(3, next.challenges.Count);
        Assert.Equal(first.challenges[0].text, next.challenges[0].text);
    }
}
