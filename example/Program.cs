// Starts the game: dotnet run --project example [data folder] [random seed], then one command a line.
using System;
using System.IO;
using Leaderboard;
using UnityEngine;

string dataPath = args.Length > 0 ? args[0] : "save";
int seed = args.Length > 1 ? int.Parse(args[1]) : 1;
Directory.CreateDirectory(dataPath);
using LeaderboardServer server = new LeaderboardServer();
Game.Setup(dataPath, seed, server.Url);
Console.WriteLine(Game.Status());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    if (line.Trim().Length > 0)
        Console.WriteLine(Game.Do(line));
Engine.Quit();
