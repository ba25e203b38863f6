using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// The online jobs (my levels, web levels, a level by code or by launch link, level stats) and the back end's
// failed events they rest on, each driving the example host as a user does. Every launch is a new player, so
// connect is unlocked the game's own way each time.
public class OnlineTests
{
    // Connect opens at level 10: the guided level, levels 1 and 2, the first tutorial (double tap, drag the fall
    // block into the gap, double tap back), levels 3 and 4, the second tutorial (the red switch, then the green
    // one), levels 5 to 9; the unlock dialog's "Show me" opens connect, where the player signs in.
    static readonly string SignIn = Game.GuidedLevel + @"
press MenuUIHandler.OpenLevel 1
wait 3
press CharacterMoveAI.OnTouchUp
wait 10
press CharacterMoveAI.OnTouchUp
wait 12
press CharacterMoveAI.OnTouchUp
wait 5
tap 100 100
tap 100 100
wait 4
dragworld 5 0.5 6 5 0.5 7.4 2
tap 100 100
tap 100 100
wait 12
press CharacterMoveAI.OnTouchUp
wait 12
press CharacterMoveAI.OnTouchUp
wait 14
press CharacterMoveAI.OnTouchUp
wait 6
press SwitchBlockPopup#1.OnPressed
wait 2
press CharacterMoveAI.OnTouchUp
wait 7
press SwitchBlockPopup#2.OnPressed
wait 2
press CharacterMoveAI.OnTouchUp
wait 14
" + string.Concat(Enumerable.Repeat("press CharacterMoveAI.OnTouchUp\nwait 14\n", 5)) + @"
dialog Show me
press MenuUIHandler.ConnectFBButton
wait 1
";

    // The connect carousel's first item (level code and web levels) or its last (the level editor).
    const string ToCodeAndWeb = "press MenuUIHandler.ClickedConnect\ndrag 200 960 800 960 0.5\nwait 1\npress MenuUIHandler.ClickedLetsRock\n";
    const string ToEditor = "press MenuUIHandler.ClickedConnect\ndrag 800 960 200 960 0.5\nwait 1\npress MenuUIHandler.ClickedLetsRock\nwait 1\n";

    // The level that the editor steps in Online place: a ring of eight blocks, as the editor's Play compiles it.
    const string Ring = "1010 101 201 301 302 303 203 103 102";

    // A first launch that signs in as ACCOUNT (ID=NAME), then, if LEVEL is set, makes the ring in the editor,
    // wins it and uploads it under that name; then runs THEN.
    static string Online(string folder, string account, string level, string then)
    {
        string upload = level == null ? "" : ToEditor + @"
tapworld 1 0 1
press LevelEditor.DoneInitializing
wait 1
press LevelEditor.ToolbarBtnPressed 1
tapworld 3 0 1
tapworld 3 0 2
tapworld 3 0 3
tapworld 2 0 3
tapworld 1 0 3
tapworld 1 0 2
wait 1
press LevelEditor.Action
wait 3
press CharacterMoveAI.OnTouchUp
wait 10
type LevelEditor.UploadNameTxt " + level + @"
press LevelEditor.DoUpload
wait 3
show BackendHelper.LastUploadID
";
        return Game.Checked(Game.PlayWith(folder, SignIn + upload + then, "--account", account));
    }

    static string ShortCode(string output, string level) => Regex.Match(output, "Level Added: Your level " + level + @" \((\w{6})\)").Groups[1].Value;

    // Ann's level "Alpha", uploaded once; each test starts from a copy of the back end's folder after it.
    static readonly Lazy<(string Folder, string Code, string Id)> Alpha = new Lazy<(string, string, string)>(() =>
    {
        string folder = Game.NewDataFolder();
        string output = Online(folder, "11=Ann", "Alpha", "");
        return (folder, ShortCode(output, "Alpha"), Game.Shown(output, "BackendHelper.LastUploadID"));
    });

    static string WithAlpha()
    {
        string from = Alpha.Value.Folder, folder = Game.NewDataFolder();
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(folder, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        return folder;
    }

    [Fact]
    public void MyLevelsListOpenRemove()
    {
        string output = Online(WithAlpha(), "11=Ann", null, ToEditor + @"
press LevelEditor.MenuButtonPressed
press LevelEditor.MenuButtonShowLevels
wait 1
show UserLevelsPrefabBlock.Name.text
show UserLevelsPrefabBlock.ShortID.text
press UserLevelsPrefabBlock.OpenLevel
wait 3
show DrawEnvironment.LevelCode
show LevelManager.LevelLabel.text
press CharacterMoveAI.OnTouchUp
wait 5
show ActivateDeactivateWin.LevelWin
wait 5
" + ToEditor + @"
press LevelEditor.MenuButtonPressed
press LevelEditor.MenuButtonShowLevels
wait 1
press UserLevelsPrefabBlock.RemoveLevel
wait 1
show LevelEditor.UserLevelsScrollRect.childCount
show LevelEditor.Loading.activeSelf
");
        Assert.Equal("Alpha", Game.Shown(output, "UserLevelsPrefabBlock.Name.text"));
        Assert.Equal(Alpha.Value.Code, Game.Shown(output, "UserLevelsPrefabBlock.ShortID.text"));
        Assert.Equal(Ring, Game.Shown(output, "DrawEnvironment.LevelCode"));
        Assert.Equal("Alpha", Game.Shown(output, "LevelManager.LevelLabel.text"));
        Assert.Equal("True", Game.Shown(output, "ActivateDeactivateWin.LevelWin"));
        Assert.Equal("0", Game.Shown(output, "LevelEditor.UserLevelsScrollRect.childCount"));
        Assert.Equal("False", Game.Shown(output, "LevelEditor.Loading.activeSelf"));
    }

    [Fact]
    public void WebLevelsListAndOpen()
    {
        string output = Online(WithAlpha(), "22=Bob", "Beta", ToCodeAndWeb + @"
press MenuUIHandler.ClickedOnWebLvlsButton
wait 1
show MenuUIHandler.WebLevels.activeSelf
show MenuUIHandler.WebLevelsScrollRect.childCount
show AllLevelPanel#1.Name.text
show AllLevelPanel#1.AuthorName.text
show AllLevelPanel#1.ShortID.text
show AllLevelPanel#1.Thumbnail.sprite
show AllLevelPanel#2.Name.text
show AllLevelPanel#2.AuthorName.text
show AllLevelPanel#2.ShortID.text
show AllLevelPanel#2.Thumbnail.sprite
press AllLevelPanel#1.OpenLevel
wait 3
show LevelManager.LevelLabel.text
show LevelManager.LevelSub.text
show DrawEnvironment.LevelCode
");
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.WebLevels.activeSelf"));
        Assert.Equal("2", Game.Shown(output, "MenuUIHandler.WebLevelsScrollRect.childCount"));
        Assert.Equal("Alpha", Game.Shown(output, "AllLevelPanel#1.Name.text"));
        Assert.Equal("Ann", Game.Shown(output, "AllLevelPanel#1.AuthorName.text"));
        Assert.Equal(Alpha.Value.Code, Game.Shown(output, "AllLevelPanel#1.ShortID.text"));
        Assert.Equal("Beta", Game.Shown(output, "AllLevelPanel#2.Name.text"));
        Assert.Equal("Bob", Game.Shown(output, "AllLevelPanel#2.AuthorName.text"));
        Assert.Equal(ShortCode(output, "Beta"), Game.Shown(output, "AllLevelPanel#2.ShortID.text"));
        // Each thumbnail is set once its screenshot has downloaded.
        Assert.NotEqual("null", Game.Shown(output, "AllLevelPanel#1.Thumbnail.sprite"));
        Assert.NotEqual("null", Game.Shown(output, "AllLevelPanel#2.Thumbnail.sprite"));
        Assert.Equal("Alpha", Game.Shown(output, "LevelManager.LevelLabel.text"));
        Assert.Equal("Ann", Game.Shown(output, "LevelManager.LevelSub.text"));
        Assert.Equal(Ring, Game.Shown(output, "DrawEnvironment.LevelCode"));
    }

    [Fact]
    public void PlayByCode()
    {
        string output = Online(WithAlpha(), "22=Bob", null, ToCodeAndWeb + @"
type MenuUIHandler.LvlHexCodeInp ABCDE
show MenuUIHandler.LvlHexCode.text
type MenuUIHandler.LvlHexCodeInp ZZZZZZ
show MenuUIHandler.LvlHexCodeInp.interactable
type MenuUIHandler.LvlHexCodeInp " + Alpha.Value.Code + @"
wait 3
show LevelManager.LevelLabel.text
show LevelManager.LevelSub.text
show DrawEnvironment.LevelCode
press CharacterMoveAI.OnTouchUp
wait 5
show ActivateDeactivateWin.LevelWin
");
        // A short code sends nothing, so the field stays open for every letter.
        Assert.Equal("ABCDE", Game.Shown(output, "MenuUIHandler.LvlHexCode.text"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.LvlHexCodeInp.interactable"));
        Assert.Equal("Alpha", Game.Shown(output, "LevelManager.LevelLabel.text"));
        Assert.Equal("Ann", Game.Shown(output, "LevelManager.LevelSub.text"));
        Assert.Equal(Ring, Game.Shown(output, "DrawEnvironment.LevelCode"));
        Assert.Equal("True", Game.Shown(output, "ActivateDeactivateWin.LevelWin"));
    }

    [Fact]
    public void LaunchedWithLevelLink()
    {
        // A first launch is a new player: the guided level comes first, then the linked level plays.
        string output = Game.Checked(Game.PlayWith(WithAlpha(), Game.GuidedLevel + @"
show MenuUIHandler.LvlLoadScreen.activeSelf
show LevelManager.LevelLabel.text
show LevelManager.LevelSub.text
show DrawEnvironment.LevelCode
press CharacterMoveAI.OnTouchUp
wait 5
show ActivateDeactivateWin.LevelWin
", "--extra", "lcode=" + Alpha.Value.Id, "--extra", "lname=Alpha", "--extra", "uploadedby=Ann"));
        Assert.Equal("False", Game.Shown(output, "MenuUIHandler.LvlLoadScreen.activeSelf"));
        Assert.Equal("Alpha", Game.Shown(output, "LevelManager.LevelLabel.text"));
        Assert.Equal("Ann", Game.Shown(output, "LevelManager.LevelSub.text"));
        Assert.Equal(Ring, Game.Shown(output, "DrawEnvironment.LevelCode"));
        Assert.Equal("True", Game.Shown(output, "ActivateDeactivateWin.LevelWin"));
    }

    [Fact]
    public void StatsAttemptsWinsAndLikes()
    {
        string folder = WithAlpha();
        // Bob opens Ann's level, restarts it (the restart button), then wins it.
        string output = Online(folder, "22=Bob", null, ToCodeAndWeb + @"
press MenuUIHandler.ClickedOnWebLvlsButton
wait 1
press AllLevelPanel.OpenLevel
wait 3
press LevelManager.ReInstansiateLvl
wait 3
press CharacterMoveAI.OnTouchUp
wait 10
" + ToCodeAndWeb + @"
press MenuUIHandler.ClickedOnWebLvlsButton
wait 1
show AllLevelPanel.Completion.text
press BackendHelper.LikeALevel " + Alpha.Value.Id + @"
wait 1
");
        Assert.Equal("50%", Game.Shown(output, "AllLevelPanel.Completion.text"));
        JsonElement level = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "levels.json"))).RootElement[0];
        Assert.Equal(2, level.GetProperty("Attempts").GetInt32());
        Assert.Equal(1, level.GetProperty("Success").GetInt32());
        Assert.Equal(1, level.GetProperty("Likes").GetInt32());
    }

    [Fact]
    public void FailedEventsBeforeSignIn()
    {
        // Not signed in: the web list fails (the connect error shows) and a real level code frees the field again.
        string output = Game.Checked(Game.PlayWith(WithAlpha(), @"
wait 1
press MenuUIHandler.ClickedOnWebLvlsButton
wait 1
show MenuUIHandler.ConnectError.activeSelf
show MenuUIHandler.WebLevels.activeSelf
type MenuUIHandler.LvlHexCodeInp " + Alpha.Value.Code + @"
wait 1
show MenuUIHandler.LvlHexCodeInp.interactable
show BackendHelper.ParsedCode
"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.ConnectError.activeSelf"));
        Assert.Equal("False", Game.Shown(output, "MenuUIHandler.WebLevels.activeSelf"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.LvlHexCodeInp.interactable"));
        Assert.Equal("null", Game.Shown(output, "BackendHelper.ParsedCode"));
    }

    [Fact]
    public void UnknownLinkShowsLoadError()
    {
        string output = Game.Checked(Game.Play(@"
wait 1
show MenuUIHandler.LvlLoadScreen.activeSelf
show MenuUIHandler.LvlLoadScreenError.activeSelf
show LevelManager.CurLvlData
", "--extra", "lcode=nosuchupload", "--extra", "lname=Gone", "--extra", "uploadedby=Nobody"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.LvlLoadScreen.activeSelf"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.LvlLoadScreenError.activeSelf"));
        Assert.Equal("null", Game.Shown(output, "LevelManager.CurLvlData"));
    }
}
