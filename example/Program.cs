// The program's start: `--extra key=value` options become the launching intent's extras (lcode, lname,
// uploadedby), `--remote key=true|false` remote settings (AllowConnect), `--account ID=NAME` the Facebook
// account that signs in, `--data DIR` the folder where the stand-in back end keeps its levels between runs,
// `--shortener URL` the URL shortener's address (default: the local endpoint);
// then the game runs the commands read from standard input, one a line, until it ends.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using GameSparks.StandIn;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var extras = new List<string>();
        Server.DataFolder = Path.Combine(AppContext.BaseDirectory, "backend");
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--extra")
                extras.Add(args[++i]);
            else if (args[i] == "--data")
                Server.DataFolder = args[++i];
            else if (args[i] == "--account")
            {
                string[] account = args[++i].Split('=', 2);
                StandInAccount.UserId = account[0];
                StandInAccount.UserName = account[1];
            }
            else if (args[i] == "--shortener")
                SceneBuilder.Shortener = args[++i];
            else if (args[i] == "--remote")
            {
                string[] setting = args[++i].Split('=');
                EngineHost.RemoteValues[setting[0]] = bool.Parse(setting[1]);
            }
        Host.Start(extras.ToArray());
        Console.Write(Host.Run(""));
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (Console.IsInputRedirected)
                Console.WriteLine("> " + line);
            Console.Write(Host.Run(line));
        }
        Environment.Exit(0);
    }
}
