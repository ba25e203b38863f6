/*
 * Drives the game headlessly from text command scripts and checks what it prints. Each test joins
 * script pieces (WinLevel9, OpenEditor and Ring build on Game.GuidedLevel and on each other), runs
 * the result through Run or Game.PlayWith, and asserts on the output. A script line "# name" marks
 * a section that Part cuts out, and Game.Shown picks the value of a "show" line within that text.
 * Because the prefixes chain, changing a step in WinLevel9 or OpenEditor changes the starting
 * state of every test built on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Xunit;

// The settings, connect, level editor, upload and ads jobs and the editor rules they rest on.
public class EditorConnectTests
{
    // Level 9 opened by its menu handler (a shortcut past its locked button) and won: the game reaches
    // level 10, which unlocks connect.
    const string WinLevel9 = Game.GuidedLevel + @"
press MenuUIHandler.OpenLevel 9
wait 3
press CharacterMoveAI.OnTouchUp
wait 20
";

    /// <summary>
    /// Answers the unlock dialog, signs in, makes one leftward carousel drag and presses Let's
    /// Rock. That reaches the editor's start-block step, the same state the "third" section of
    /// ConnectUnlockedAtLevel10SignInAndCarousel asserts.
    /// </summary>
    const string OpenEditor = WinLevel9 + @"
dialog Show me
wait 2
press MenuUIHandler.ConnectFBButton
wait 2
drag 800 1000 300 1000
wait 1
press MenuUIHandler.ClickedLetsRock
wait 1
";

    // Start block at (2, 0, 2), direction turned once, second theme, then a ring of plain blocks: the
    // toolbar places the first at the selection, each tap one more.
    const string Ring = OpenEditor + @"
tapworld 2 0 2
wait 1
press LevelEditor.ChangeDir
press LevelEditor.UpdateCurWorld 1
press LevelEditor.DoneInitializing
wait 1
press LevelEditor.ToolbarBtnPressed 1
tapworld 4 0 2
tapworld 4 0 3
tapworld 4 0 4
tapworld 3 0 4
tapworld 2 0 4
tapworld 2 0 3
press LevelEditor.ToolbarBtnPressed 1
wait 1
";

    /// <summary>
    /// Each three-digit token lines up with a cell of Ring: 202 is the start block, 302 the block
    /// the toolbar places at the selection, and 402 through 203 the six taps in order, e.g. 403 for
    /// tapworld 4 0 3.
    /// </summary>
    const string RingCode = "2020 202 302 402 403 404 304 204 203";

    /// <summary>
    /// Every test but the upload run goes through here; that run calls Game.PlayWith itself so it
    /// can read its own data folder afterwards.
    /// </summary>
    static string Run(string commands, params string[] options) => Game.Checked(Game.Play(commands, options));

    // What the game printed from the command line `# name` to the next such mark.
    static string Part(string output, string name)
    {
        // The trailing newline keeps "level 5" from matching a mark such as "level 50", and "name"
        // from matching "no name", whose "> # " is followed by "no".
        int a = output.IndexOf("> # " + name + "\n", StringComparison.Ordinal);
        Assert.True(a >= 0, "no mark " + name);
        // Searching from a + 1 skips the mark just found. The slice runs to the next mark of any
        // name, or to the end of the output for the last section.
        int b = output.IndexOf("> # ", a + 1, StringComparison.Ordinal);
        return output.Substring(a, (b < 0 ? output.Length : b) - a);
    }

    // Selects the cell (x, 0, z), places a block of toolbar type `a` there, applies `steps`, deselects.
    static string Place(int x, int z, int a, params string[] steps) =>
        $"tapworld {x} 0 {z}\nwait 1\npress LevelEditor.ToolbarBtnPressed {a}\n" +
        string.Concat(steps.Select(s => s + "\n")) + $"press LevelEditor.ToolbarBtnPressed {a}\nwait 1\n";

    /// <summary>
    /// Joins without a trailing newline; Place adds one after each step it is given.
    /// </summary>
    static string Times(int n, string step) => string.Join("\n", Enumerable.Repeat(step, n));

    [Fact]
    public void SettingsSoundDeleteDataAndWebPage()
    {
        // DeleteData is pressed twice. The "no" answer must leave the toggled sound setting and
        // the scene alone, and the "yes" answer reloads Main with the setting cleared.
        string output = Run(Game.GuidedLevel + @"
press MenuUIHandler.ClickedSettings
press MenuUIHandler.SoundToggle
press MenuUIHandler.OpenLoopablesWebPage
press MenuUIHandler.DeleteData
# no
dialog NOO Damnit!
show PlayerPrefs.Sound
# reload
press MenuUIHandler.OpenLevel 1
wait 3
key Escape
wait 3
show AudioListener.pause
show MenuUIHandler.SoundToggleIcon.sprite
press MenuUIHandler.DeleteData
# yes
dialog Yes
wait 1
show PlayerPrefs.Sound
show AudioListener.pause
show MenuUIHandler.Game.activeSelf
");
        Assert.Contains("[OpenURL] http://www.puzzle-game.example/", output);
        Assert.Contains("[Dialog] Alert!: Are you sure you want to delete the ENTIRE game data? [Yes] [NOO Damnit!]", output);
        string no = Part(output, "no");
        Assert.DoesNotContain("[Scene]", no);
        // Toggling sound stores 1. Once Main is reloaded through level 1 and Escape, that value
        // shows as AudioListener.pause being True, and deleting data turns both back to 0 and
        // False.
        Assert.Equal("1", Game.Shown(no, "PlayerPrefs.Sound"));
        string reload = Part(output, "reload");
        Assert.Contains("[Scene] Main loaded", reload);
        Assert.Equal("True", Game.Shown(reload, "AudioListener.pause"));
        Assert.Equal("Sound On", Game.Shown(reload, "MenuUIHandler.SoundToggleIcon.sprite"));
        string yes = Part(output, "yes");
        Assert.Contains("[Scene] Main loaded", yes);
        Assert.Equal("0", Game.Shown(yes, "PlayerPrefs.Sound"));
        Assert.Equal("False", Game.Shown(yes, "AudioListener.pause"));
        Assert.Equal("True", Game.Shown(yes, "MenuUIHandler.Game.activeSelf"));
    }

    [Fact]
    public void ConnectUnlockedAtLevel10SignInAndCarousel()
    {
        // WinLevel9.Substring(Game.GuidedLevel.Length) reuses the level-9 steps without running
        // the guided level a second time. The --account option supplies the name the sign-in
        // section expects.
        string output = Run(Game.GuidedLevel + @"
# locked
press MenuUIHandler.ClickedConnect
wait 1
show MenuUIHandler.ConnectLockedText.color.a
show MenuUIHandler.ConnectScreen.activeSelf
# level 9
" + WinLevel9.Substring(Game.GuidedLevel.Length) + @"
show PlayerPrefs.CurLvl
dialog Show me
wait 2
show MenuUIHandler.ConnectScreen.activeSelf
# sign in
press MenuUIHandler.ConnectFBButton
wait 2
show MenuUIHandler.ConnectDisplayName.text
show MenuUIHandler.ConnectPic.sprite.texture.width
show MenuUIHandler.ConnectLoading.activeSelf
# first
drag 300 1000 800 1000
wait 1
drag 300 1000 800 1000
wait 1
show MenuUIHandler.ConnectScrollPanel.anchoredPosition
show MenuUIHandler.LetsRockButtonTxt.text
press MenuUIHandler.ClickedLetsRock
wait 1
show MenuUIHandler.ConnectBtnScan.raycastTarget
show MenuUIHandler.ConnectBtnWeb.color.a
# second
press MenuUIHandler.ConnectClickedDisabled
wait 1
show MenuUIHandler.ConnectBtnScan.raycastTarget
drag 800 1000 300 1000
wait 1
show MenuUIHandler.LetsRockButtonTxt.text
# third
drag 800 1000 300 1000
wait 1
press MenuUIHandler.ClickedLetsRock
wait 1
show LevelEditor.InstructionTxt.text
show MenuUIHandler.Menu.activeSelf
", "--account", "4242=Ada Lovelace");
        // Before level 10 the Connect button leaves the screen closed and the locked text fully
        // opaque.
        string locked = Part(output, "locked");
        Assert.Equal("1", Game.Shown(locked, "MenuUIHandler.ConnectLockedText.color.a"));
        Assert.Equal("False", Game.Shown(locked, "MenuUIHandler.ConnectScreen.activeSelf"));
        string unlocked = Part(output, "level 9");
        Assert.Contains("[Dialog] Connect Mode Unlocked: ", unlocked);
        Assert.Equal("10", Game.Shown(unlocked, "PlayerPrefs.CurLvl"));
        Assert.Equal("True", Game.Shown(unlocked, "MenuUIHandler.ConnectScreen.activeSelf"));
        string signIn = Part(output, "sign in");
        Assert.Contains("[Facebook] signed in as Ada Lovelace", signIn);
        Assert.Contains("[Ads] banner hidden", signIn);
        Assert.Equal("Ada Lovelace", Game.Shown(signIn, "MenuUIHandler.ConnectDisplayName.text"));
        Assert.Equal("50", Game.Shown(signIn, "MenuUIHandler.ConnectPic.sprite.texture.width"));
        Assert.Equal("False", Game.Shown(signIn, "MenuUIHandler.ConnectLoading.activeSelf"));
        // Two rightward drags leave the panel at (0, 0), so a third one would have nothing further
        // to show. On this item Let's Rock keeps the scan button clickable and the web button
        // opaque.
        string first = Part(output, "first");
        Assert.Equal("Let's Rock", Game.Shown(first, "MenuUIHandler.LetsRockButtonTxt.text"));
        Assert.Equal("(0.00, 0.00)", Game.Shown(first, "MenuUIHandler.ConnectScrollPanel.anchoredPosition"));
        Assert.Equal("True", Game.Shown(first, "MenuUIHandler.ConnectBtnScan.raycastTarget"));
        Assert.Equal("1", Game.Shown(first, "MenuUIHandler.ConnectBtnWeb.color.a"));
        // After ConnectClickedDisabled the scan button stops taking raycasts. The next leftward
        // drag shows an item labelled Coming Soon.
        string second = Part(output, "second");
        Assert.Equal("False", Game.Shown(second, "MenuUIHandler.ConnectBtnScan.raycastTarget"));
        Assert.Equal("Coming Soon", Game.Shown(second, "MenuUIHandler.LetsRockButtonTxt.text"));
        string third = Part(output, "third");
        Assert.Equal("Tap to place your start block", Game.Shown(third, "LevelEditor.InstructionTxt.text"));
        Assert.Equal("False", Game.Shown(third, "MenuUIHandler.Menu.activeSelf"));
    }

    [Fact]
    public void ConnectRemoteOffShowsMaintenance()
    {
        // Same unlock as OpenEditor, but with AllowConnect=false passed through --remote.
        string output = Run(WinLevel9 + @"
dialog Show me
wait 2
show MenuUIHandler.ConnectScreen.activeSelf
", "--remote", "AllowConnect=false");
        Assert.Contains("[Dialog] Temporarily Down: Connect mode is currently down for maintenance.", output);
        // The "Show me" answer still leaves the connect screen closed.
        Assert.Equal("False", Game.Shown(output, "MenuUIHandler.ConnectScreen.activeSelf"));
    }

    [Fact]
    public void EditorBuildsPlaysAndEditsAgain()
    {
        // The position stick takes the selection two cells right and one up; the wall goes there.
        string output = Run(Ring + @"
press LevelEditor.ClickedInputPos
press LevelEditor.SelectionNavigate 0
wait 0.2
press LevelEditor.SelectionNavigate 0
wait 0.2
press LevelEditor.SelectionNavigate 1
wait 0.2
tapworld 9 0 9
wait 1
press LevelEditor.ToolbarBtnPressed 2
press LevelEditor.ToolbarBtnPressed 2
wait 1
# play
press LevelEditor.Action
wait 2
show DrawEnvironment.LevelCode
show LevelEditor.ActionTxt.text
show CharacterMoveAI.transform.position
show DrawEnvironment.LvlData.Count
press CharacterMoveAI.OnTouchUp
wait 3
show CharacterMoveAI.StartControling
# edit
press LevelEditor.Action
wait 1
show LevelEditor.ActionTxt.text
show LevelEditor.EditorLvl.gameObject.activeSelf
show LevelEditor.LvlData.Count
show DrawEnvironment.transform.childCount
show LevelManager.enabled
# restart
press LevelEditor.MenuButtonPressed
press LevelEditor.MenuButtonRestartLevelCreation
wait 1
tapworld 2 0 2
wait 1
press LevelEditor.DoneInitializing
wait 1
press LevelEditor.ToolbarBtnPressed 1
press LevelEditor.SelectTypeB 5
press LevelEditor.OnPressedInputAttrBX
press LevelEditor.ToolbarBtnPressed 5
show LevelEditor.LvlData[1].Gb.transform.localScale
press LevelEditor.Action
wait 2
show DrawEnvironment.LevelCode
");
        // The wall adds one token, 042031, to the ring's code. LvlData holds nine entries: the
        // start block, the seven ring blocks and the wall.
        string play = Part(output, "play");
        Assert.Equal(RingCode + " 042031", Game.Shown(play, "DrawEnvironment.LevelCode"));
        Assert.Equal("EDIT", Game.Shown(play, "LevelEditor.ActionTxt.text"));
        Assert.Equal("(2.00, 1.48, 2.00)", Game.Shown(play, "CharacterMoveAI.transform.position"));
        Assert.Equal("9", Game.Shown(play, "DrawEnvironment.LvlData.Count"));
        Assert.Equal("True", Game.Shown(play, "CharacterMoveAI.StartControling"));
        // Going back to edit empties DrawEnvironment's children and disables LevelManager, while
        // the editor keeps all nine entries.
        string edit = Part(output, "edit");
        Assert.Equal("PLAY", Game.Shown(edit, "LevelEditor.ActionTxt.text"));
        Assert.Equal("True", Game.Shown(edit, "LevelEditor.EditorLvl.gameObject.activeSelf"));
        Assert.Equal("9", Game.Shown(edit, "LevelEditor.LvlData.Count"));
        Assert.Equal("0", Game.Shown(edit, "DrawEnvironment.transform.childCount"));
        Assert.Equal("False", Game.Shown(edit, "LevelManager.enabled"));
        // A restart shows the start direction left again, and the level code says so; a block turned
        // from a stretched step to type A 5 is half a unit thick.
        string restart = Part(output, "restart");
        Assert.Equal("(1.00, 1.00, 0.50)", Game.Shown(restart, "LevelEditor.LvlData[1].Gb.transform.localScale"));
        Assert.StartsWith("2010 ", Game.Shown(restart, "DrawEnvironment.LevelCode"));
    }

    [Fact]
    public void UploadWonEditorLevel()
    {
        // The robot wins the ring; the upload button waits for a name, from which '|' is dropped.
        string data = Game.NewDataFolder();
        // A fresh data folder means levels.json must hold exactly one stored level, which is why
        // Single() is used.
        string output = Game.Checked(Game.PlayWith(data, Ring + @"
press LevelEditor.Action
wait 2
press CharacterMoveAI.OnTouchUp
wait 15
show LevelEditor.UploadDialog.gameObject.activeSelf
# no name
press LevelEditor.ValidateUploadBtn
show LevelEditor.UploadDialogBtn.raycastTarget
# name
type LevelEditor.UploadNameTxt Big|Ring
show LevelEditor.UploadDialogBtn.raycastTarget
# upload
press LevelEditor.DoUpload
wait 3
"));
        Assert.Equal("True", Game.Shown(output, "LevelEditor.UploadDialog.gameObject.activeSelf"));
        Assert.Equal("False", Game.Shown(Part(output, "no name"), "LevelEditor.UploadDialogBtn.raycastTarget"));
        Assert.Equal("True", Game.Shown(Part(output, "name"), "LevelEditor.UploadDialogBtn.raycastTarget"));
        // The back end's stored levels and uploads: the level code, the screenshot, the short code.
        JsonElement level = JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "levels.json"))).RootElement.EnumerateArray().Single();
        // The short code is the one the success dialog quotes in brackets, so the dialog text is
        // built from it.
        string code = level.GetProperty("ShortID").GetString();
        Assert.Equal(6, code.Length);
        Assert.Equal("BigRing", level.GetProperty("LvlName").GetString());
        string upload = Part(output, "upload");
        Assert.Contains("[Dialog] Level Added: Your level BigRing (" + code + ") has successfully been uploaded! [Okay]", upload);
        Assert.Contains("[Scene] Main loaded", upload);
        string uploads = Path.Combine(data, "uploads");
        // The uploaded level file holds the ring's code without the wall, since this script adds
        // none.
        Assert.Equal(RingCode, File.ReadAllText(Path.Combine(uploads, level.GetProperty("LvlID").GetString())));
        byte[] thumb = File.ReadAllBytes(Path.Combine(uploads, level.GetProperty("Thumbnail").GetString()));
        // A PNG file starts with one byte and then the ASCII letters PNG, so bytes 1 to 3 are
        // compared.
        Assert.Equal("PNG", Encoding.ASCII.GetString(thumb, 1, 3));
        // With the URL shortener failing, the upload fails and says so.
        string failed = Run(Ring + @"
press LevelEditor.Action
wait 2
press CharacterMoveAI.OnTouchUp
wait 15
type LevelEditor.UploadNameTxt Ring
press LevelEditor.DoUpload
wait 3
show LevelEditor.LoadingError.activeSelf
", "--shortener", "http://127.0.0.1:1/");
        // With the shortener at a loopback address on port 1, the upload shows LoadingError and
        // never reaches the success dialog.
        Assert.Equal("True", Game.Shown(failed, "LevelEditor.LoadingError.activeSelf"));
        Assert.DoesNotContain("Level Added", failed);
    }

    [Fact]
    public void AdsBannerOnMenuInterstitialEveryThirdLevelAfterFifthAndOnEscape()
    {
        // Each win of 20 seconds moves to the next level. Replaying level 2 uses a shorter
        // 14-second wait before its index is read.
        string output = Run(Game.GuidedLevel + @"
# level 5
press MenuUIHandler.OpenLevel 5
wait 3
press CharacterMoveAI.OnTouchUp
wait 20
show LevelManager.CurLvlIndex
# level 6
press CharacterMoveAI.OnTouchUp
wait 20
show LevelManager.CurLvlIndex
# level 7
press CharacterMoveAI.OnTouchUp
wait 20
show LevelManager.CurLvlIndex
# escape
key Escape
wait 3
# replay level 2
press MenuUIHandler.OpenLevel 2
wait 3
press CharacterMoveAI.OnTouchUp
wait 14
show LevelManager.CurLvlIndex
");
        // The banner must already have been shown on the menu before the first mark.
        Assert.Contains("[Ads] banner shown", output.Substring(0, output.IndexOf("> # level 5", StringComparison.Ordinal)));
        string five = Part(output, "level 5");
        Assert.Contains("[Ads] interstitial shown", five);
        // Winning level 5 leaves CurLvlIndex at 6 and shows an interstitial. The wins of levels 6
        // and 7, reaching 7 and 8, show none.
        Assert.Equal("6", Game.Shown(five, "LevelManager.CurLvlIndex"));
        string six = Part(output, "level 6");
        Assert.DoesNotContain("[Ads] interstitial", six);
        Assert.Equal("7", Game.Shown(six, "LevelManager.CurLvlIndex"));
        string seven = Part(output, "level 7");
        Assert.DoesNotContain("[Ads] interstitial", seven);
        Assert.Equal("8", Game.Shown(seven, "LevelManager.CurLvlIndex"));
        // Escape from a level shows an interstitial and also both shows and destroys a banner.
        string escape = Part(output, "escape");
        Assert.Contains("[Ads] interstitial shown", escape);
        Assert.Contains("[Ads] banner shown", escape);
        Assert.Contains("[Ads] banner destroyed", escape);
        // Winning level 2 reaches index 3 without an interstitial, even though ads had already
        // been shown in this run.
        string replay = Part(output, "replay level 2");
        Assert.DoesNotContain("[Ads] interstitial", replay);
        Assert.Equal("3", Game.Shown(replay, "LevelManager.CurLvlIndex"));
    }

    [Fact]
    public void LevelCodeOfEveryBlockTypeIsWrittenAndReadBack()
    {
        // One table both writes the show lines at the end of the script and holds the expected
        // values, so the two stay in step. A starred block's token carries a leading '.', as .805
        // here and .402 in EditorEraserStarAndStartBlockRules.
        var expected = new[]
        {
            ("DrawEnvironment.LevelCode", "3010 202 302 040021 050024 100106 070027 080028 031029 0300501515 0400503406 05005051 060050834 0700509 .805"),
            ("DrawEnvironment.LvlData[1].TypeA", "1"),
            ("DrawEnvironment.LvlData[2].TypeA", "2"),
            ("Platform.PlatformTyp", "Blue"),
            ("Platform.transform.position", "(5.00, 0.00, 2.00)"),
            ("RotatePlatform.transform.position", "(10.00, 0.00, 10.00)"),
            ("DrawEnvironment.LvlData[5].TypeA", "8"),
            ("DrawEnvironment.OnlyFallBlock.transform.position", "(8.00, 0.00, 2.00)"),
            ("TurnBlock.transform.position", "(3.00, 1.00, 2.00)"),
            ("PlatformMark.transform.position", "(3.00, 0.00, 5.00)"),
            ("PlatformMark.TeleportPosition", "(5.00, 1.00, 5.00)"),
            ("TranslateBlock.transform.position", "(4.00, 0.00, 5.00)"),
            ("TranslateBlock.TranslateValue", "(4.00, 0.00, 6.00)"),
            ("TranslateBlock.AfterMove", "True"),
            ("Switch.transform.position", "(5.00, -0.50, 5.00)"),
            ("Switch.SwitchTyp", "Green"),
            ("Switch.IfButton", "True"),
            ("StepUpDownBlock.transform.position", "(6.00, -0.50, 5.00)"),
            ("StepUpDownBlock.InitUnits", "3"),
            ("StepUpDownBlock.Units", "4"),
            ("StaticBlock.transform.position", "(7.00, 0.00, 5.00)"),
            ("StarredObject.transform.position", "(8.00, 0.00, 5.00)"),
        };
        // Teleport and translate targets are set with the destination stick; a held press stars a block. The
        // up-button (type B 1) is left out: its PlatformMark throws in Start (HelperBox unset).
        string output = Run(OpenEditor + @"
tapworld 2 0 2
wait 1
press LevelEditor.UpdateCurWorld 2
press LevelEditor.DoneInitializing
wait 1
" + Place(3, 2, 1) + Place(4, 2, 2) + Place(5, 2, 3, Times(2, "press LevelEditor.OnPressedInputRGBY"))
            + Place(10, 10, 4) + Place(7, 2, 5) + Place(8, 2, 6) + Place(3, 2, 7)
            + Place(3, 5, 1, "press LevelEditor.SelectTypeB 2\npress LevelEditor.ClickedInputDestination",
                Times(2, "press LevelEditor.SelectionNavigate 0\nwait 0.2"), "tapworld 3 0 5\nwait 1")
            + Place(4, 5, 1, "press LevelEditor.SelectTypeB 3\npress LevelEditor.ClickedInputDestination",
                "press LevelEditor.SelectionNavigate 2\nwait 0.2\npress LevelEditor.SwitchAfterMoving\ntapworld 4 0 5\nwait 1")
            + Place(5, 5, 1, "press LevelEditor.SelectTypeB 4\npress LevelEditor.OnPressedInputRGBY\npress LevelEditor.OnPressedInputBtnSwitch")
            + Place(6, 5, 1, "press LevelEditor.SelectTypeB 5", Times(2, "press LevelEditor.OnPressedInputAttrBX"), Times(2, "press LevelEditor.OnPressedInputAttrBY"))
            + Place(7, 5, 1, "press LevelEditor.SelectTypeB 6") + Place(8, 5, 1) + @"
dragworld 8 0 5 8 0 5 0.6
wait 1
press LevelEditor.Action
wait 2
" + string.Concat(expected.Select(e => "show " + e.Item1 + "\n")));
        // Traced from the script: two presses of direction 0 move the teleport target from (3, 0,
        // 5) to x 5, matching (5.00, 1.00, 5.00). One press of direction 2 moves the translate
        // target from (4, 0, 5) to (4, 0, 6). The turn block is placed on the occupied cell (3, 0,
        // 2) and sits at height 1.
        foreach ((string what, string value) in expected)
            Assert.Equal(value, Game.Shown(output, what));
    }

    /// <summary>
    /// Blocks go at 202 (start), 302, 402, 502 and 602, then a fall block at 702. The eraser
    /// removes 502 and 602, and the tap on 202 leaves the start block. That leaves four entries.
    /// </summary>
    [Fact]
    public void EditorEraserStarAndStartBlockRules()
    {
        // Held presses star (4, 0, 2), star and unstar (3, 0, 2) and leave the fall and start blocks; the eraser
        // renumbers the blocks after the one it removes, so its second tap removes the block tapped.
        string output = Run(OpenEditor + @"
tapworld 2 0 2
wait 1
press LevelEditor.DoneInitializing
wait 1
tapworld 3 0 2
wait 1
press LevelEditor.ToolbarBtnPressed 1
tapworld 4 0 2
tapworld 5 0 2
tapworld 6 0 2
press LevelEditor.ToolbarBtnPressed 1
wait 1
" + Place(7, 2, 6) + @"
dragworld 4 0 2 4 0 2 0.6
dragworld 3 0 2 3 0 2 0.6
dragworld 3 0 2 3 0 2 0.6
dragworld 7 0 2 7 0 2 0.6
dragworld 2 0 2 2 0 2 0.6
show PlayerPrefs.DoneHoldIns
show LevelEditor.TapHoldInstruction.activeSelf
press LevelEditor.EraserBtnPressed
tapworld 5 0 2
wait 1
tapworld 6 0 2
wait 1
tapworld 2 0 2
wait 1
press LevelEditor.EraserBtnPressed
tapworld 3 0 2
wait 1
show LevelEditor.LvlData.Count
press LevelEditor.Action
wait 2
show DrawEnvironment.LevelCode
");
        // After the held presses, the hold hint is recorded as done and hidden.
        Assert.Equal("1", Game.Shown(output, "PlayerPrefs.DoneHoldIns"));
        Assert.Equal("False", Game.Shown(output, "LevelEditor.TapHoldInstruction.activeSelf"));
        Assert.Equal("4", Game.Shown(output, "LevelEditor.LvlData.Count"));
        // 402 keeps its star, 302 loses the star it was given, and 070028 is the fall block at (7,
        // 0, 2).
        Assert.Equal("1010 202 302 .402 070028", Game.Shown(output, "DrawEnvironment.LevelCode"));
    }
}
