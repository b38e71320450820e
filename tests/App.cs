using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using MonoMac.AppKit;
using MonoMac.Foundation;
using TopScorePro;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TopScorePro.Tests
{
	/// <summary>
	/// A fresh copy of the built bundle, with a new database made from the shipped SQL, and the app
	/// driven by the MonoMac stand-in's typed commands.
	/// </summary>
	public sealed class App : IDisposable
	{
		public static readonly string Root = FindRoot();
		public readonly string BundlePath;

		public App()
		{
			BundlePath = Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"), "TopScorePro.app");
			string built = Path.Combine(Root, "TopScorePro/bin/TopScorePro.app");
			foreach (var file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
			{
				string target = BundlePath + file.Substring(built.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				if (!file.EndsWith(".db") && !file.EndsWith(".log"))
					File.Copy(file, target);
			}
			var sqlite = Process.Start(new ProcessStartInfo("sqlite3", "\"" + Database + "\"") { UseShellExecute = false, RedirectStandardInput = true });
			sqlite.StandardInput.Write(File.ReadAllText(Path.Combine(Root, "TopScorePro/TopScoreProData.sql")));
			sqlite.StandardInput.Close();
			sqlite.WaitForExit();
			Environment.SetEnvironmentVariable(NSBundle.BundlePathVariable, BundlePath);
		}

		public string MonoBundle { get { return Path.Combine(BundlePath, "Contents/MonoBundle"); } }
		string Database { get { return Path.Combine(MonoBundle, "TopScoreProData.db"); } }

		public List<object[]> Rows(string sql)
		{
			using (var connection = new SqliteConnection("data source=" + Database))
			{
				connection.Open();
				using (var reader = new SqliteCommand(sql, connection).ExecuteReader())
				{
					var rows = new List<object[]>();
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						reader.GetValues(row);
						rows.Add(row);
					}
					return rows;
				}
			}
		}

		public object Scalar(string sql)
		{
			var rows = Rows(sql);
			return rows.Count == 0 ? null : rows[0][0];
		}

		/// <summary>Runs body with commands as standard input; returns what the app wrote.</summary>
		public static string Drive(string commands, Action body)
		{
			var input = Console.In;
			var output = Console.Out;
			var writer = new StringWriter();
			Console.SetIn(new StringReader(commands));
			Console.SetOut(writer);
			try
			{
				NSApplication.Init();
				body();
			}
			finally
			{
				Console.SetIn(input);
				Console.SetOut(output);
			}
			return writer.ToString();
		}

		/// <summary>
		/// Loads the main nib (its licence check opens the unlock dialog, which is exited), shows
		/// the main window, runs open (a menu handler's work past the licence check), then runs the
		/// main loop on the rest of the commands.
		/// </summary>
		public string Start(string commands, Action<AppDelegate> open = null)
		{
			return Drive("click ExitButton\nNo\nOK\n" + commands, () =>
			{
				NSBundle.LoadNib("MainMenu", NSApplication.SharedApplication);
				var app = (AppDelegate)NSApplication.SharedApplication.Delegate;
				app.FinishedLaunching(new NSNotification());
				if (open != null)
					open(app);
				NSApplication.SharedApplication.Run();
			});
		}

		/// <summary>Opens a modal dialog as its menu handler does.</summary>
		public string Modal(Func<NSWindowController> create, string commands)
		{
			return Start(commands, app =>
			{
				var dialog = create();
				NSApplication.SharedApplication.RunModalForWindow(dialog.Window);
				dialog.Close();
				dialog.Dispose();
			});
		}

		/// <summary>Starts a test session as the Start Test handler does once the licence is valid.</summary>
		public string TakeTest(string commands)
		{
			return Start(commands, app =>
			{
				var test = new TestWindowController("DAT");
				// Kept where the handler keeps it, for the test-time menu handlers.
				typeof(AppDelegate).GetField("testWindowController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(app, test);
				test.StartTest();
				test.Window.MakeKeyAndOrderFront(app);
			});
		}

		/// <summary>Runs the bundle's program under Mono, as the start command does.</summary>
		public string RunProgram(string commands, string httpProxy = null)
		{
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(MonoBundle, "TopScorePro.exe") + "\"")
			{
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
			};
			start.EnvironmentVariables.Remove(NSBundle.BundlePathVariable);
			if (httpProxy != null)
				start.EnvironmentVariables["http_proxy"] = httpProxy;
			using (var process = Process.Start(start))
			{
				process.StandardInput.Write(commands);
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		/// <summary>What each `show` printed, in order.</summary>
		public static string[] Shows(string output)
		{
			return output.Split(new[] { "> show\n" }, StringSplitOptions.None).Skip(1)
				.Select(s => s.IndexOf("\n> ") < 0 ? s : s.Substring(0, s.IndexOf("\n> "))).ToArray();
		}

		public static string Repeat(string command, int times)
		{
			return string.Concat(Enumerable.Repeat(command + "\n", times));
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(NSBundle.BundlePathVariable, null);
			try { Directory.Delete(Path.GetDirectoryName(BundlePath), true); } catch (IOException) { }
		}

		static string FindRoot()
		{
			var dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "TopScorePro")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}
	}
}
