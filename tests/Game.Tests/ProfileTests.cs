/*
 * Checks the saved profile across starts: the first start writes a PlayerData file in the test's
 * data folder, and later starts load it or apply a new day.
 */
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

    [Fact]
    public void ANewDayTopsUpChallengesAndGrantsARewardAndADayAndRankFollowsPoints()
    {
        GameHost.Boot();
        // The second start counts as a new day: day 2 with one reward.
        GameHost.Boot();
        PlayerData data = Find<MasterManager>().playerData;
        Assert.Equal((2, 0, 1), (data.day, data.next_rewards, data.rewards.Count));
        GameHost.Execute("ChallengeItem.Delete");

        GameHost.Boot();
        data = Find<MasterManager>().playerData;
        Assert.Equal((2, 2), (data.day, data.challenges.Count));
        // Moving the last login back makes the next start a new day, which refills challenges to
        // three, adds a reward and shows the rank for 5000 points.
        data.last_login -= 79300;
        data.total_points = 5000;
        data.Save();

        GameHost.Boot();
        data = Find<MasterManager>().playerData;
        Assert.Equal((3, 3, 2), (data.day, data.challenges.Count, data.rewards.Count));
        Assert.Equal("9499", Find<MenuManager>().rank.text);
    }
}
