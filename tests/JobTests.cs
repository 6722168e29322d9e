/*
 * One test a job: the game started from the host example, played with the input a player would
 * give, checked by what the screen shows or what the game keeps.
 */
using System.IO;
using System.Linq;
using Xunit;

public class JobTests
{
    private const string TUTORIAL_TOP = "Themes/Halloween/cards/42_heart_4 #0";

    [Fact]
    public void StartDealsTheTutorialFirstThenResumesTheSavedGameOrDealsANewOne()
    {
        var player = new Player();
        player.Play("screen", "tap -0.02 3.56", "screen", "pause");
        Assert.Equal(TUTORIAL_TOP, player.At(-4.60f, 4.58f));
        string played = player.Cards;
        Assert.True(File.Exists(player.File("gs.dat")));

        player.Play("screen");
        Assert.Equal(played, player.Cards);

        File.Delete(player.File("gs.dat"));
        player.Play("screen");
        Assert.NotEqual(TUTORIAL_TOP, player.At(-4.60f, 4.58f) + player.At(-3.07f, 4.24f));
    }
}
