// The start: stands in for the Unity player (see README.md "Start"). Usage:
// dotnet run --project host [-- SAVE_FOLDER], then one command a line on standard input.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Host.Start(args.Length > 0 ? args[0] : "save");
		Console.WriteLine("scene " + Application.loadedLevel);
		string line;
		while ((line = Console.ReadLine()) != null && Host.Command(line, Console.Out)) { }
		return 0;
	}
}
