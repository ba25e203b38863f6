// Starts the example host in a process of its own, as a user does, types the commands into it and gives back
// all it printed. Each start is a fresh launch of the game; the back end keeps its levels in the data folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

static class Game
{
    // A new player's guided first level: after the landing the robot is started, the turn block's popup is set once
    // and the robot started again; it wins and the menu comes.
    public const string GuidedWin = @"
press CharacterMoveAI.OnTouchUp
wait 13
press StaticBlockPopup.OnPressed
press CharacterMoveAI.OnTouchUp
wait 14
";
    public const string GuidedLevel = "wait 3" + GuidedWin;

    // A run's output, checked to hold no exception from a script and no command that the host refused.
    public static string Checked(string output)
    {
        Assert.DoesNotContain("[Exception]", output);
        Assert.DoesNotContain("[Host]", output);
        return output;
    }

    public static string NewDataFolder() => Directory.CreateTempSubdirectory("backend").FullName;

    public static string Play(string commands, params string[] options) => PlayWith(NewDataFolder(), commands, options);

    public static string PlayWith(string dataFolder, string commands, params string[] options)
    {
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Example"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        start.ArgumentList.Add("--data");
        start.ArgumentList.Add(dataFolder);
        foreach (string option in options)
            start.ArgumentList.Add(option);
        using Process game = Process.Start(start);
        game.StandardInput.Write(commands);
        game.StandardInput.Close();
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        return output;
    }

    // The value that the last `show WHAT` printed.
    public static string Shown(string output, string what) =>
        output.Split('\n').Last(l => l.StartsWith(what + " = ")).Substring(what.Length + 3).TrimEnd('\r');
}
