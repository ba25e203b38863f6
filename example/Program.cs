// The program's start: `--extra key=value` options become the launching intent's extras (lcode, lname,
// uploadedby); then the game runs the commands read from standard input, one a line, until it ends.
using System;
using System.Collections.Generic;

public static class Program
{
    public static void Main(string[] args)
    {
        var extras = new List<string>();
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--extra")
                extras.Add(args[++i]);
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
