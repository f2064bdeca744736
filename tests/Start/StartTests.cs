using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FidoUniversal.domain;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Start
{
	/// <summary>The program started as a user starts it: the launcher, in its own process, under a
	/// temporary home folder.</summary>
	public class StartTests
	{
		/// <summary>Runs the launcher under home, types the lines and ends its input; gives the
		/// JSON lines it wrote (at most a minute).</summary>
		private static List<JObject> run(string home, params string[] typed)
		{
			var start = new ProcessStartInfo("dotnet", "\"" + typeof(Launcher.Program).Assembly.Location + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			start.Environment["HOME"] = home;
			using (Process launcher = Process.Start(start))
			{
				launcher.ErrorDataReceived += (s, e) => { };
				launcher.BeginErrorReadLine();
				var output = launcher.StandardOutput.ReadToEndAsync();
				foreach (string line in typed)
				{
					launcher.StandardInput.WriteLine(line);
				}
				launcher.StandardInput.Close();
				if (!launcher.WaitForExit(60000))
				{
					launcher.Kill(true);
				}
				Assert.Equal(0, launcher.ExitCode);
				return output.Result.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(JObject.Parse).ToList();
			}
		}

		private static JToken changeView(List<JObject> calls, string route)
		{
			return calls.Single(c => (string)c["function"] == "notifyChangeView" && (string)c["argument"]["routeUrl"] == route)["argument"];
		}

		[Fact]
		public void StartShowsLoginWithTheDomainsOfTheMainDatabase()
		{
			string home = Directory.CreateTempSubdirectory("fido-start-").FullName;
			try
			{
				Directory.CreateDirectory(Path.Combine(home, "Documents"));
				using (var database = new SQLite.SQLiteConnection(Path.Combine(home, "Documents", "FidoDB.db3"), true))
				{
					database.CreateTable<Domain>();
					database.Insert(new Domain { DomainID = 7, DomainName = "acme", DisplayName = "Acme Pipelines", SerialNumber = "SN-7" });
				}
				JToken login = changeView(run(home), "login");
				JToken domain = Assert.Single(login["data"]["listDomain"]);
				Assert.Equal(7, (int)domain["domainID"]);
				Assert.Equal("acme", (string)domain["domainName"]);
				Assert.Equal("Acme Pipelines", (string)domain["displayName"]);
				// The only domain is chosen for the user.
				Assert.Equal(7, (int)login["data"]["user"]["domainID"]);
			}
			finally
			{
				Directory.Delete(home, true);
			}
		}

		[Fact]
		public void DeviceConnectMessageShowsTheDeviceConnectView()
		{
			string home = Directory.CreateTempSubdirectory("fido-start-").FullName;
			try
			{
				List<JObject> calls = run(home, "{\"operationMode\":6,\"data\":\"device-connect\"}");
				// An empty home gets a new main database, with no domain.
				Assert.Empty(changeView(calls, "login")["data"]["listDomain"]);
				Assert.True(File.Exists(Path.Combine(home, "Documents", "FidoDB.db3")));
				JToken view = changeView(calls, "device-connect");
				Assert.False((bool)view["data"]["actionStarted"]);
				Assert.Empty(view["data"]["listDevices"]);
			}
			finally
			{
				Directory.Delete(home, true);
			}
		}
	}
}
