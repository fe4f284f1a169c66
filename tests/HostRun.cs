using System.Diagnostics;
using System.IO;

// Runs the README's start (the host program) in its own process and home folder, with typed input.
static class HostRun
{
	// In-process tests keep the game's savegame (the isolated store) in a fresh folder, not the user's.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void UseOwnStore()
	{
		System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewHome());
	}

	public static string NewHome()
	{
		return Directory.CreateTempSubdirectory("home").FullName;
	}

	// The screens of one run, split at each "music:" line that ends a screen.
	public static string[] Screens(string output)
	{
		return output.Split(new[] { "\nmusic: " }, System.StringSplitOptions.None);
	}

	public static string Run(string input, string home = null)
	{
		home = home ?? NewHome();
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Host.dll"));
		start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
		start.Environment["HOME"] = home;
		start.Environment["XDG_DATA_HOME"] = Path.Combine(home, "data");
		using (Process host = Process.Start(start))
		{
			host.StandardInput.Write(input);
			host.StandardInput.Close();
			var error = host.StandardError.ReadToEndAsync();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output + error.Result;
		}
	}
}
