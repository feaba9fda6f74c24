// The start: plays the Unity player's part. Loads SceneSplash, then runs one typed command a line.
using System;
using System.IO;

public static class Program {
	public static int Main(string[] args) {
		string data = Path.Combine(Environment.CurrentDirectory, "data");
		int width = 1280, height = 720;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--screen") {
				string[] wh = args[i + 1].Split('x');
				width = int.Parse(wh[0]);
				height = int.Parse(wh[1]);
			} else {
				Console.Error.WriteLine("usage: dotnet run --project host [-- --data DIR] [--screen WxH]");
				return 2;
			}
		}
		Session session = new Session(data, width, height);
		string line;
		while ((line = Console.ReadLine()) != null && session.Execute(line)) {}
		return 0;
	}
}
