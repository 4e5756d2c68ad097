// The start: plays Unity's part at a console, one command a line on standard input (see README.md).
using System;

public static class Program
{
	public static int Main()
	{
		Host.Start();
		Console.WriteLine(Host.Screen());
		string line;
		while (null != (line = Console.ReadLine()) && Host.Execute(line))
		{
		}
		UnityEngine.PlayerPrefs.Save();
		return 0;
	}
}
