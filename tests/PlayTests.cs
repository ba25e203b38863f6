/*
 * Each test builds a command script from shared fragments, runs it through Game.Play or PlayMade,
 * and reads back what the host printed with Values, Vector and Count. The fragments chain in
 * order: GuidedLevel, ToFirstTutorial, FirstTutorial, ToSecondTutorial and SecondTutorial, each
 * expecting the game exactly where the one before left it. Timing rests on the host's `wait`
 * seconds. Shortening a wait can leave the robot mid-way when the next press or show runs, so a
 * later fragment then starts on the wrong level.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// The play jobs (start, level pages, blocks, alternate view, restart, tutorials) and the rules under them, through the example.
// A level of the test's own is played as a launch link plays one: its code is stored as an upload in the back end's
// data folder and the game starts with that upload id as the intent's lcode (a new player plays the guided level first).
public class PlayTests
{
    /// <summary>
    /// These are two taps on the same screen point, on lines of their own; the newlines on both
    /// sides let it be spliced between commands. The tests use it to enter and to leave the
    /// alternate view.
    /// </summary>
    const string DoubleTap = "\ntap 540 960\ntap 540 960\n";
    /// <summary>
    /// This runs right after the guided level. It opens the first level from the menu and wins it
    /// and the next one, which leaves the robot on the first tutorial level.
    /// </summary>
    const string ToFirstTutorial = @"
press MenuUIHandler.OpenLevel 1
wait 3
press CharacterMoveAI.OnTouchUp
wait 13
press CharacterMoveAI.OnTouchUp
wait 12
";
    /// <summary>
    /// The robot is started, the first double tap enters the alternate view, the drag moves the
    /// fall block into the gap, and the second double tap returns to play. The closing wait lets
    /// the robot win and the next level load. The two shows capture the instruction text before and
    /// after entering the alternate view.
    /// </summary>
    const string FirstTutorial = @"
press CharacterMoveAI.OnTouchUp
wait 6
show InstructionTxt.txt.text" + DoubleTap + @"wait 2
show InstructionTxt.txt.text
dragworld 5 0 6 5 0 7.3 1
wait 1" + DoubleTap + @"wait 12
";
    /// <summary>
    /// Wins the two levels that follow the first tutorial, so the second tutorial is on screen when
    /// it ends.
    /// </summary>
    const string ToSecondTutorial = @"
press CharacterMoveAI.OnTouchUp
wait 12
press CharacterMoveAI.OnTouchUp
wait 12
";
    /// <summary>
    /// There is no leading newline here, so whatever comes before must end with one, as
    /// ToSecondTutorial and the show line in Progress do. The red switch is set and the robot
    /// started, then the green switch is set. The two later double taps go to the alternate view
    /// and back while the instruction texts and the help highlighter are recorded, and the last
    /// start wins the level.
    /// </summary>
    const string SecondTutorial = @"press CharacterMoveAI.OnTouchUp
wait 6
show InstructionTxt.txt.text
press SwitchBlockPopup#1.OnPressed
press CharacterMoveAI.OnTouchUp
wait 6
press SwitchBlockPopup#2.OnPressed
wait 3
show InstructionTxt#2.txt.text" + DoubleTap + @"wait 2
show InstructionTxt.txt.text
show LevelManager.HelpHighlighter.activeSelf" + DoubleTap + @"wait 1
press CharacterMoveAI.OnTouchUp
wait 12
";
    /// <summary>
    /// Tutorials plays both parts back to back. Progress splits them to press Escape in between.
    /// </summary>
    const string ThroughSecondTutorial = ToSecondTutorial + SecondTutorial;

    /// <summary>
    /// Used wherever a script exception would be a failure. ReverseMark calls the unchecked form
    /// because it expects one kind of exception.
    /// </summary>
    static string PlayMade(string level, string commands) => Game.Checked(PlayMadeUnchecked(level, commands));

    static string PlayMadeUnchecked(string level, string commands)
    {
        // Every made level gets a fresh back-end folder, so tests never see each other's uploads.
        string data = Game.NewDataFolder();
        Directory.CreateDirectory(Path.Combine(data, "uploads"));
        // The level code is stored as an upload named "made", which is the id passed as lcode
        // below, so the launch link loads it.
        File.WriteAllText(Path.Combine(data, "uploads", "made"), level);
        // Every launch is a new player, so the guided level is won first. The extra wait 3 lets
        // the linked level load before the test's own commands run.
        return Game.PlayWith(data, Game.GuidedLevel + "wait 3\n" + commands, "--extra", "lcode=made");
    }

    // Every value that `show WHAT` printed, in order.
    static string[] Values(string output, string what) => output.Split('\n')
        .Where(l => l.StartsWith(what + " = ")).Select(l => l.Substring(what.Length + 3).TrimEnd('\r')).ToArray();

    /// <summary>
    /// Turns a shown vector into numbers. For example, "(4.00, 0.00, 2.00)" becomes {4, 0, 2}. The
    /// invariant culture keeps the dot as the decimal separator whatever the machine's locale.
    /// </summary>
    static float[] Vector(string shown) =>
        shown.Trim('(', ')').Split(", ").Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();

    /// <summary>
    /// Splitting on the text gives one more piece than there are occurrences. For example, text
    /// with two matches splits into three pieces, so this returns 2.
    /// </summary>
    static int Count(string output, string what) => output.Split(what).Length - 1;

    [Fact]
    public void Start_NewPlayerGuidedReturningPlayerMenuBannerAndRatingOnThirdOpen()
    {
        // The first pair of shows runs during the guided level and the second after its win. The
        // Escape from level 1 then returns to the menu, which gives the third scene load and
        // banner counted below.
        string output = Game.Checked(Game.Play(@"
wait 1
show MenuUIHandler.Menu.activeSelf
show MenuUIHandler.Game.activeSelf
show InstructionTxt.Text
wait 2" + Game.GuidedWin + @"
show MenuUIHandler.Menu.activeSelf
show MenuUIHandler.Game.activeSelf
show PlayerPrefs.NewPlayer
press MenuUIHandler.OpenLevel 1
wait 3
key Escape
wait 3
"));
        Assert.Equal(new[] { "False", "True" }, Values(output, "MenuUIHandler.Menu.activeSelf"));
        Assert.Equal(new[] { "True", "False" }, Values(output, "MenuUIHandler.Game.activeSelf"));
        Assert.Contains("InstructionTxt.Text = He moves\non his own\n", output);
        Assert.Equal("1", Game.Shown(output, "PlayerPrefs.NewPlayer"));
        Assert.Equal(3, Count(output, "[Scene] Main loaded"));
        Assert.Equal(3, Count(output, "[Ads] banner shown"));
        // There are exactly two pieces only if the rating dialog appeared once. Two scene loads in
        // the piece before it place the dialog after the second load and before the third is
        // printed.
        string[] beforeRating = output.Split("[Dialog] Rate ");
        Assert.Equal(2, beforeRating.Length);
        Assert.Equal(2, Count(beforeRating[0], "[Scene] Main loaded"));

        // The second text of the guided level fades in two seconds however late the robot is started.
        string late = Game.Checked(Game.Play("wait 60\npress CharacterMoveAI.OnTouchUp\nwait 8.5\nshow InstructionTxt.Text\nshow InstructionTxt.txt.color\n"));
        // Even after sixty idle seconds, the text reached 8.5 seconds after the start is the
        // second one.
        Assert.StartsWith("sometimes, it", Game.Shown(late, "InstructionTxt.Text"));
        // The colour prints as "RGBA(r, g, b, a)". Trimming the bracket and splitting on ", " puts
        // alpha at index 3; for example, "RGBA(1.000, 1.000, 1.000, 0.500)" gives 0.500. Below 0.8
        // means the fade is still under way.
        Assert.True(float.Parse(Game.Shown(late, "InstructionTxt.txt.color").TrimEnd(')').Split(", ")[3], CultureInfo.InvariantCulture) < 0.8f);
    }

    [Fact]
    public void LevelPages_SwipeSnapsToTheNextPageOrBack()
    {
        // A 600-pixel swipe left moves one page, and a 200-pixel drag back is too short to leave
        // it. A 600-pixel drag right returns to the first page, and two more drags right stay
        // there because no page lies before the first.
        string output = Game.Checked(Game.Play(Game.GuidedLevel + @"
press MenuUIHandler.ClickedPlay
wait 1
drag 900 960 300 960
wait 1
show MenuUIHandler.ScrollPanel.anchoredPosition
show MenuUIHandler.LevelDots[1].color
drag 300 960 500 960
wait 1
show MenuUIHandler.ScrollPanel.anchoredPosition
drag 300 960 900 960
wait 1
show MenuUIHandler.ScrollPanel.anchoredPosition
drag 300 960 900 960
drag 300 960 900 960
wait 1
show MenuUIHandler.ScrollPanel.anchoredPosition
"));
        // Only the x of anchoredPosition is compared. One page is 1080 units, so the four shows
        // read page 2, page 2, page 1 and page 1.
        Assert.Equal(new[] { -1080f, -1080f, 0f, 0f }, Values(output, "MenuUIHandler.ScrollPanel.anchoredPosition").Select(v => Vector(v)[0]));
        // After the move to the second page, its dot prints as opaque white.
        Assert.Equal("RGBA(1.000, 1.000, 1.000, 1.000)", Game.Shown(output, "MenuUIHandler.LevelDots[1].color"));
    }

    // A red switch opens the red platform on the way back; static, teleport, moving, rotating and step blocks between.
    [Fact]
    public void BlocksInPlay_LevelOfEveryBlockIsWonAndPopupsCycle()
    {
        // The three rotate presses print ↷, OFF, ↶. The static popup is pressed seven times: the
        // four shown options run 1, 2, 3, 0, so it wraps after 3, and the three further presses
        // leave option 3 set for the run.
        string output = PlayMade("1010 000 0100004 0200009 201 0200201410 400 040010242 040046 020040812 01104 00104 000030821 000022 001",
            string.Concat(Enumerable.Repeat("press RotateBlockPopup.OnPressed\nshow RotateBlockPopup.Lbl.text\n", 3)) + @"
press CharacterMoveAI.OnTouchUp
wait 2
press SwitchBlockPopup.OnPressed
show SwitchBlockPopup.Lbl.text
press CharacterMoveAI.OnTouchUp
wait 2
" + string.Concat(Enumerable.Repeat("press StaticBlockPopup.OnPressed\nshow StaticBlockOpt.Option\n", 4)) + @"
press StaticBlockPopup.OnPressed
press StaticBlockPopup.OnPressed
press StaticBlockPopup.OnPressed
press CharacterMoveAI.OnTouchUp
wait 7
show TranslateBlock.transform.position
show StepUpDownBlock#1.transform.localScale
show StepUpDownBlock#2.transform.localScale
show ActivateDeactivateWin.LevelWin
");
        Assert.Equal(new[] { "↷", "OFF", "↶" }, Values(output, "RotateBlockPopup.Lbl.text"));
        Assert.Equal("OFF", Game.Shown(output, "SwitchBlockPopup.Lbl.text"));
        Assert.Equal(new[] { "1", "2", "3", "0" }, Values(output, "StaticBlockOpt.Option"));
        // These end-of-run transforms pin where the translate block stopped and the scale each
        // step block was left at once the level is won.
        Assert.Equal("(4.00, 0.00, 2.00)", Game.Shown(output, "TranslateBlock.transform.position"));
        Assert.Equal("(1.00, 1.00, 2.00)", Game.Shown(output, "StepUpDownBlock#1.transform.localScale"));
        Assert.Equal("(1.00, 1.00, 1.00)", Game.Shown(output, "StepUpDownBlock#2.transform.localScale"));
        Assert.Equal("True", Game.Shown(output, "ActivateDeactivateWin.LevelWin"));

        // The turn popup cycles ↶, OFF, ↷, the opposite order to the rotate popup.
        string turning = PlayMade("1010 00102 01102 021029 03102 04102 004",
            string.Concat(Enumerable.Repeat("press TurnBlockPopup.OnPressed\nshow TurnBlockPopup.Lbl.text\n", 3)) + @"
press CharacterMoveAI.OnTouchUp
wait 2
show CharacterMoveAI.transform.up
show CharacterMoveAI.transform.position
");
        Assert.Equal(new[] { "↶", "OFF", "↷" }, Values(turning, "TurnBlockPopup.Lbl.text"));
        // The components are rounded to two places, so float error left by the turn cannot fail
        // the exact comparison with (0, 0, 1).
        Assert.Equal(new[] { 0f, 0f, 1f }, Vector(Game.Shown(turning, "CharacterMoveAI.transform.up")).Select(v => System.MathF.Round(v, 2)));
        Assert.True(Vector(Game.Shown(turning, "CharacterMoveAI.transform.position"))[2] > 3);
    }

    // The starred block and the fall block fill the two gaps of the robot's way.
    [Fact]
    public void AlternateView_DragBlocksToTheGridPanAndSwitchBack()
    {
        // The level starts in the alternate view, and both blocks are dragged there. The camera
        // pan is then moved, and a double tap returns to play before the robot is started.
        string output = PlayMade("1010 000 100 .02001 300 040018 500 01103 021039 03103", DoubleTap + @"wait 2
show OnChangeMode.IfZen
show TurnBlock.PopupObj.gameObject.activeSelf
show DrawEnvironment.PopupPlayer.transform.parent.gameObject.activeSelf
show ProCamera2D.CameraTargets[0].TargetTransform
dragworld 2 0.5 1 2 0.5 -0.3 1
dragworld 4 0.5 1 4 0.5 -0.3 1
wait 1
show StarredObject.transform.position
show FallBlock.transform.position
drag 200 300 600 700
show CameraPan.transform.position
wait 1" + DoubleTap + @"wait 2
show OnChangeMode.IfZen
show TurnBlock.PopupObj.gameObject.activeSelf
show DrawEnvironment.PopupPlayer.transform.parent.gameObject.activeSelf
show ProCamera2D.CameraTargets[0].TargetTransform
show CameraPan.transform.position
show StarredObject.transform.position
show FallBlock.transform.position
press CharacterMoveAI.OnTouchUp
wait 1.5
show CharacterMoveAI.transform.position
wait 4
show ActivateDeactivateWin.LevelWin
");
        // Each pair holds the alternate-view value and then the play value. Popups and the player
        // popup are hidden only in the alternate view, and the camera follows the fit target there
        // and the robot in play.
        Assert.Equal(new[] { "True", "False" }, Values(output, "OnChangeMode.IfZen"));
        Assert.Equal(new[] { "False", "True" }, Values(output, "TurnBlock.PopupObj.gameObject.activeSelf"));
        Assert.Equal(new[] { "False", "True" }, Values(output, "DrawEnvironment.PopupPlayer.transform.parent.gameObject.activeSelf"));
        Assert.Equal(new[] { "Fit Target", "Loop Bot" }, Values(output, "ProCamera2D.CameraTargets[0].TargetTransform"));
        // A dragged block sits 0.02 below its grid height in the alternate view and settles to 0
        // on returning.
        Assert.Equal(new[] { "(2.00, -0.02, 0.00)", "(2.00, 0.00, 0.00)" }, Values(output, "StarredObject.transform.position"));
        Assert.Equal(new[] { "(4.00, -0.02, 0.00)", "(4.00, 0.00, 0.00)" }, Values(output, "FallBlock.transform.position"));
        string[] pan = Values(output, "CameraPan.transform.position");
        // The pan drag moves the camera pan away from the origin, and leaving the alternate view
        // resets it there.
        Assert.NotEqual("(0.00, 0.00, 0.00)", pan[0]);
        Assert.Equal("(0.00, 0.00, 0.00)", pan[1]);
        // An x past 4 after 1.5 seconds means the robot crossed both filled gaps.
        Assert.True(Vector(Game.Shown(output, "CharacterMoveAI.transform.position"))[0] > 4);
        Assert.Equal("True", Game.Shown(output, "ActivateDeactivateWin.LevelWin"));

        // A starred block dragged beside a turn block that had no axis; a second starred block, a fall block left
        // alone through two visits and a carrying translate block.
        string again = PlayMade("1010 000 02103 031039 04003 04004 .04104 .07001 090018 060010263", DoubleTap + @"wait 2
dragworld 4 1.5 4 4 1.5 2.7 1
wait 1
show StarredObject#2.m_SpringJoint" + DoubleTap + @"wait 2
show TurnBlock.enabled
show TurnBlock.PopupObj.localScale
show TranslateBlock.Rgd.isKinematic" + DoubleTap + @"wait 2
show FallBlock.Rgd.isKinematic
");
        // The starred block dropped beside the turn block ends with no spring joint. The later
        // shows check the turn block's state after the return to play, and that the translate and
        // fall blocks are kinematic in play.
        Assert.Equal("null", Game.Shown(again, "StarredObject#2.m_SpringJoint"));
        Assert.Equal("True", Game.Shown(again, "TurnBlock.enabled"));
        Assert.Equal("(1.00, 1.00, 1.00)", Game.Shown(again, "TurnBlock.PopupObj.localScale"));
        Assert.Equal("True", Game.Shown(again, "TranslateBlock.Rgd.isKinematic"));
        Assert.Equal("True", Game.Shown(again, "FallBlock.Rgd.isKinematic"));
    }

    // The robot is teleported onto an island where it can only turn in place.
    [Fact]
    public void RestartEscapeToMenuAndStuckRobotRestarts()
    {
        // The robot is restarted 0.3 seconds after its first start, then started again and sampled
        // after 2 seconds and after 6.
        string output = PlayMade("1010 000 100 0200001512 502", @"
press CharacterMoveAI.OnTouchUp
wait 0.3
press LevelManager.ReInstansiateLvl
wait 1
show CharacterMoveAI.transform.position
show CharacterMoveAI.enabled
press CharacterMoveAI.OnTouchUp
wait 2
show CharacterMoveAI.transform.position
wait 4
show CharacterMoveAI.transform.position
show CharacterMoveAI.enabled
key Escape
wait 3
show MenuUIHandler.Menu.activeSelf
");
        // The three positions read: back at the start after the restart, on the island after the
        // teleport, and at the start again once the stuck check has restarted it.
        Assert.Equal(new[] { "(0.00, 1.48, 0.00)", "(5.00, 1.48, 2.00)", "(0.00, 1.48, 0.00)" }, Values(output, "CharacterMoveAI.transform.position"));
        // The robot is disabled both after the restart button and after the stuck restart, until
        // it is started again.
        Assert.Equal(new[] { "False", "False" }, Values(output, "CharacterMoveAI.enabled"));
        // This is the host's echo of the Escape command. Only output after it is searched, so the
        // loads from the launch and the guided level cannot satisfy the next two checks, and a
        // missing echo makes Substring throw.
        string escaped = output.Substring(output.IndexOf("> key Escape"));
        Assert.Contains("[Ads] interstitial shown", escaped);
        Assert.Contains("[Scene] Main loaded", escaped);
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.Menu.activeSelf"));
    }

    [Fact]
    public void Tutorials_OnLevels3And5WithTheirInstructions()
    {
        // PlayedHelpB and the restart button are read on arriving at the first tutorial and again
        // after winning it. PlayedHelp2 and CurLvl are read after the second tutorial.
        string output = Game.Checked(Game.Play(Game.GuidedLevel + ToFirstTutorial + @"
show PlayerPrefs.PlayedHelpB
show LevelManager.RestartBtn.gameObject.activeSelf
" + FirstTutorial + @"
show PlayerPrefs.PlayedHelpB
show LevelManager.RestartBtn.gameObject.activeSelf
" + ThroughSecondTutorial + @"
show PlayerPrefs.PlayedHelp2
show PlayerPrefs.CurLvl
"));
        // PlayedHelpB is 2 on the first tutorial and 1 once it is won.
        Assert.Equal(new[] { "2", "1" }, Values(output, "PlayerPrefs.PlayedHelpB"));
        // The restart button stays hidden on the first tutorial and shows on the level after it.
        Assert.Equal(new[] { "False", "True" }, Values(output, "LevelManager.RestartBtn.gameObject.activeSelf"));
        Assert.Contains("InstructionTxt.txt.text = A trip to alternate\nreality might help\n*Double Tap*\n", output);
        Assert.Contains("InstructionTxt.txt.text = Time freezes in this reality\nand the highlighted blocks\ncan be dragged around\n", output);
        Assert.Contains("InstructionTxt.txt.text = \n\nAnother block with\n*same mark* will interact\n", output);
        Assert.Contains("InstructionTxt#2.txt.text = Double tap to see which\nblock it triggered\n", output);
        Assert.Contains("InstructionTxt.txt.text = \n\nOther block with same\nX Mark has been triggered\n", output);
        Assert.Equal("True", Game.Shown(output, "LevelManager.HelpHighlighter.activeSelf"));
        Assert.Equal("1", Game.Shown(output, "PlayerPrefs.PlayedHelp2"));
        // CurLvl reads 5 after both tutorials, and the start event for level 5 is logged.
        Assert.Equal("5", Game.Shown(output, "PlayerPrefs.CurLvl"));
        Assert.Contains("[Analytics] OnStartLevel {currentlevel=5}", output);
    }

    // Platforms 1 to 4 are red, green, blue and yellow; platform 5 is red with a teleport mark (it stays walkable).
    [Fact]
    public void ColourSwitchesAndButtons_SetPlatformWalkability()
    {
        // The first shows give each platform's walkability before any switch is pressed. Three
        // presses of the red switch follow, the third without a show, then two drags of a block in
        // the alternate view, first one way and then back.
        string output = PlayMade("1010 000 0100004 000022 010023 020024 030025 0400221412 02004051 304 031048", @"
show Platform#1.gameObject.layer
show Platform#2.gameObject.layer
show Platform#5.gameObject.layer
show PlatformMark.DontWork
press CharacterMoveAI.OnTouchUp
wait 1.5
press SwitchBlockPopup.OnPressed
show SwitchBlockPopup.Lbl.text
show Platform#1.gameObject.layer
show Platform#2.gameObject.layer
show PlatformMark.DontWork
press SwitchBlockPopup.OnPressed
show SwitchBlockPopup.Lbl.text
show Platform#1.gameObject.layer
show PlatformMark.DontWork
press SwitchBlockPopup.OnPressed" + DoubleTap + @"wait 2
dragworld 3 1.5 4 1.7 1.5 4 1
wait 1
show ActivateDeactivateColorTrig.GreenSwitch" + DoubleTap + @"wait 2
show Platform#1.gameObject.layer
show Platform#2.gameObject.layer
show Platform#3.gameObject.layer
show Platform#4.gameObject.layer" + DoubleTap + @"wait 2
dragworld 2 1.5 4 3.3 1.5 4 1
wait 1
show ActivateDeactivateColorTrig.GreenSwitch" + DoubleTap + @"wait 2
show Platform#1.gameObject.layer
show Platform#2.gameObject.layer
");
        // These are the layer numbers that the shown platform layers take, named by what the robot
        // can do on them.
        const string Walkable = "8", NotWalkable = "9";
        // Platform 1 follows the red switch: walkable while the popup reads OFF, not walkable when
        // it reads ON. It stays walkable through both drags after the third press.
        Assert.Equal(new[] { NotWalkable, Walkable, NotWalkable, Walkable, Walkable }, Values(output, "Platform#1.gameObject.layer"));
        // Platform 2 turns walkable only while the dragged block holds the green switch, then
        // turns back when the block is dragged away.
        Assert.Equal(new[] { NotWalkable, NotWalkable, Walkable, NotWalkable }, Values(output, "Platform#2.gameObject.layer"));
        Assert.Equal(new[] { NotWalkable }, Values(output, "Platform#3.gameObject.layer"));
        Assert.Equal(new[] { NotWalkable }, Values(output, "Platform#4.gameObject.layer"));
        Assert.Equal(Walkable, Game.Shown(output, "Platform#5.gameObject.layer"));
        // The mark's DontWork flips with each of the first two red presses.
        Assert.Equal(new[] { "True", "False", "True" }, Values(output, "PlatformMark.DontWork"));
        Assert.Equal(new[] { "OFF", "ON" }, Values(output, "SwitchBlockPopup.Lbl.text"));
        // The green switch is true with the block dragged onto it and false with the block dragged
        // back off.
        Assert.Equal(new[] { "True", "False" }, Values(output, "ActivateDeactivateColorTrig.GreenSwitch"));
    }

    // Escape in each tutorial, then the level before resumes it; on to level 10 and past it.
    [Fact]
    public void Progress_TutorialStatesSavedLevelUnlockDialogAndPastTheLastLevel()
    {
        // Escape is pressed on each tutorial, and the level button before it is opened to resume.
        // Then five levels are won, the unlock dialog is dismissed, and one more level is won past
        // the last.
        string output = Game.Checked(Game.Play(Game.GuidedLevel + ToFirstTutorial + @"
key Escape
wait 3
show PlayerPrefs.CurLvl
show MenuUIHandler.LevelButtons[1].enabled
show MenuUIHandler.LevelButtons[2].enabled
press MenuUIHandler.OpenLevel 2
wait 3
show LevelManager.HelpLvl
show LevelManager.CurLvlIndex
" + FirstTutorial + @"
show PlayerPrefs.CurLvl
" + ToSecondTutorial + @"key Escape
wait 3
press MenuUIHandler.OpenLevel 4
wait 3
show PlayerPrefs.PlayedHelp2
show LevelManager.CurLvlIndex
" + SecondTutorial + string.Concat(Enumerable.Repeat("press CharacterMoveAI.OnTouchUp\nwait 14\n", 5)) + @"
show PlayerPrefs.CurLvl
dialog Okay
press CharacterMoveAI.OnTouchUp
wait 14
show PlayerPrefs.CurLvl
show MenuUIHandler.Menu.activeSelf
show MenuUIHandler.IfConnectLocked
show MenuUIHandler.LevelButtons[9].enabled
"));
        // CurLvl is still 2 after the Escape, so a tutorial left early is not counted as passed.
        // It is 3 after winning the first tutorial, 10 before the dialog, and still 10 after the
        // level past it.
        Assert.Equal(new[] { "2", "3", "10", "10" }, Values(output, "PlayerPrefs.CurLvl"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.LevelButtons[1].enabled"));
        // The second level button is locked until the first tutorial is won.
        Assert.Equal("False", Game.Shown(output, "MenuUIHandler.LevelButtons[2].enabled"));
        Assert.Equal("True", Game.Shown(output, "LevelManager.HelpLvl"));
        // Opening level 2 loads index 3 as a help level, and opening 4 loads index 5, so the
        // button before each tutorial resumes it.
        Assert.Equal(new[] { "3", "5" }, Values(output, "LevelManager.CurLvlIndex"));
        // PlayedHelp2 is 2 when the second tutorial is resumed, the same value PlayedHelpB had on
        // the first.
        Assert.Equal("2", Game.Shown(output, "PlayerPrefs.PlayedHelp2"));
        Assert.Equal(1, Count(output, "[Dialog] Connect Mode Unlocked"));
        // The unlock dialog shows once, before level 10's start event is logged.
        Assert.True(output.IndexOf("[Dialog] Connect Mode Unlocked") < output.IndexOf("{currentlevel=10}"));
        // Five scene loads: the launch, the guided win, two Escapes and the return to the menu
        // after the last level.
        Assert.Equal(5, Count(output, "[Scene] Main loaded"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.Menu.activeSelf"));
        Assert.Equal("False", Game.Shown(output, "MenuUIHandler.IfConnectLocked"));
        Assert.Equal("True", Game.Shown(output, "MenuUIHandler.LevelButtons[9].enabled"));
    }

    // A translate block rises behind the robot: it paces two units (restarted) or three (it keeps going).
    [Fact]
    public void StuckCheck_RestartsARobotPacingTwoUnitsNotThree()
    {
        // After 15 seconds of pacing, the rotation count, position and enabled flag show whether
        // the stuck check restarted the robot.
        const string Pace = @"
press CharacterMoveAI.OnTouchUp
wait 15
show CharacterMoveAI.CheckingStuckTimesRotated
show CharacterMoveAI.transform.position
show CharacterMoveAI.enabled
";
        // On the two-unit way the robot is restarted. The rotation count is back to 0, the robot
        // is at the start, and it is disabled until started again.
        string shortWay = PlayMade("1000 000 0000103011 002 003 004", Pace);
        Assert.Equal("0", Game.Shown(shortWay, "CharacterMoveAI.CheckingStuckTimesRotated"));
        Assert.Equal("(0.00, 1.48, 0.00)", Game.Shown(shortWay, "CharacterMoveAI.transform.position"));
        Assert.Equal("False", Game.Shown(shortWay, "CharacterMoveAI.enabled"));

        // One more block makes a three-unit way. The robot keeps going, with at most three counted
        // rotations, and stays enabled.
        string longWay = PlayMade("1000 000 0000103011 002 003 004 005", Pace);
        Assert.True(int.Parse(Game.Shown(longWay, "CharacterMoveAI.CheckingStuckTimesRotated")) <= 3);
        Assert.True(Vector(Game.Shown(longWay, "CharacterMoveAI.transform.position"))[2] >= 2);
        Assert.Equal("True", Game.Shown(longWay, "CharacterMoveAI.enabled"));
    }

    [Fact]
    public void ReverseMark_SendsTheRobotBack()
    {
        // This is run unchecked because PlatformMark.Start throws here. Eight samples, one every
        // 0.25 seconds across two seconds, must all stay below x 2.5.
        string output = PlayMadeUnchecked("1010 000 100 0200000 300", "press CharacterMoveAI.OnTouchUp\n" +
            string.Concat(Enumerable.Repeat("wait 0.25\nshow CharacterMoveAI.transform.position\n", 8)) + "show ActivateDeactivateWin.LevelWin\n");
        Assert.All(Values(output, "CharacterMoveAI.transform.position"), p => Assert.True(Vector(p)[0] < 2.5f));
        Assert.Equal("True", Game.Shown(output, "ActivateDeactivateWin.LevelWin"));
        // As in Unity, PlatformMark.Start fails on a reverse mark, which has no helper box; the mark works all the same.
        Assert.All(output.Split('\n').Where(l => l.StartsWith("[Exception]")), l => Assert.Contains("Instantiate: the original is null", l));
        // Game.Checked is skipped here, so refused commands are still checked on their own.
        Assert.DoesNotContain("[Host]", output);
    }
}
