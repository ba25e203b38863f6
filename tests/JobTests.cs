using Xunit;

// One test a job of the game, each driving the example host as a user does.
public class JobTests
{
    [Fact]
    public void LevelSelectAndPlay()
    {
        string output = Game.Checked(Game.Play(Game.GuidedLevel + @"
press MenuUIHandler.OpenLevel 1
wait 3
press CharacterMoveAI.OnTouchUp
wait 10
show PlayerPrefs.CurLvl
"));
        Assert.Equal("2", Game.Shown(output, "PlayerPrefs.CurLvl"));
        Assert.Contains("[Analytics] OnStartLevel {currentlevel=2}", output);
    }
}
