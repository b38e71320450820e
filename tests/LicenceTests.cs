/*
 * Runs the bundle's own program under Mono as a child process, feeds it typed commands on standard
 * input and checks what it wrote. Afterwards, a CAppLicControl pointed at the same folder checks
 * the licence state the run left behind. Each test gets its own App, so it has its own bundle copy
 * and database, which Dispose removes. The internet-unlock test first starts the licence server
 * program on a free loopback port. It then sends the app's HTTP through that server by setting
 * http_proxy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AppLicLibrary;
using Xunit;

namespace TopScorePro.Tests
{
	/// <summary>Start, the licence check and unlocking, through the bundle's own program.</summary>
	public class LicenceTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test also gets a new bundle and
		/// database.
		/// </summary>
		readonly App m_App = new App();

		public void Dispose() { m_App.Dispose(); }

		CAppLicControl Licence()
		{
			// Path is the copied bundle's MonoBundle folder, so the checks read whatever licence
			// state the run stored there.
			return new CAppLicControl { ApplicationCode = "TSPDAT", Path = m_App.MonoBundle };
		}

		[Fact]
		public void StartOpensUnlockDialogThenMainWindowTitledByTheDatabasesExamType()
		{
			// The exam type in t_System shows up in the version label, the main window title and
			// its background image, all checked below for OAT.
			m_App.Rows("UPDATE t_System SET TestType='OAT'");

			// The first show prints the unlock dialog. Exit, No to the activation prompt, then OK
			// get past it, so the second show prints the main window.
			string output = m_App.RunProgram("show\nclick ExitButton\nNo\nOK\nshow\nmenus\n");

			Assert.Contains("text ActivationStatusLabel \"Not Activated\"", output);
			Assert.Matches("text FingerprintLabel \"[0-9A-Z]{4}-[0-9A-Z]{4}-[0-9A-Z]{4}-[0-9A-Z]{4}\"", output);
			Assert.Contains("text VersionNumberLabel \"1.0.1 for the OAT\"", output);
			Assert.Contains("Your License is not valid. Would you like to activate it now?", output);
			// Cutting from the last "> show" keeps the unlock dialog's text out of the main-window
			// checks.
			string main = output.Substring(output.LastIndexOf("> show", StringComparison.Ordinal));
			Assert.Contains("window \"TopScore Pro® for the OAT\"", main);
			Assert.Contains("image HomeBackgroundImageView HomeBGOAT", main);
			string menus = output.Substring(output.LastIndexOf("> menus", StringComparison.Ordinal));
			// Without a valid licence, the menus offer Unlock but neither Test Session nor
			// Reports.
			Assert.Contains("\nUnlock\n  Unlock\n", menus);
			Assert.DoesNotContain("Test Session", menus);
			Assert.DoesNotContain("Reports", menus);
		}

		[Fact]
		public void InternetUnlockListsMissingFieldsThenIsRefusedByTheLicenceServer()
		{
			// Binding port 0 makes the system pick a free port. The listener is stopped again so
			// the server program can bind that port itself.
			var port = new TcpListener(IPAddress.Loopback, 0);
			port.Start();
			int iPort = ((IPEndPoint)port.LocalEndpoint).Port;
			port.Stop();
			string server = Directory.GetFiles(Path.Combine(App.Root, "stubs/LicenseServer/bin"), "LicenseServer.exe", SearchOption.AllDirectories).First();
			var stand = Process.Start(new ProcessStartInfo("mono", "\"" + server + "\" " + iPort) { UseShellExecute = false, RedirectStandardError = true });
			try
			{
				// The server writes "listening" on standard error once it is ready. Reading that
				// line first keeps the app from running before the server can take requests.
				Assert.Contains("listening", stand.StandardError.ReadLine());
				// The fields are filled in only after the first unlock attempts, so one of those
				// attempts brings up the missing-fields list. The later attempt is sent through
				// the server given as http_proxy, and the trailing Exit, No and OK commands close
				// the dialogs.
				string output = m_App.RunProgram("click InternetUnlockButton\nclick InternetUnlockButton\nOK\n" +
					"type LicenseKeyTextBox KEY-1234\ntype EmailAddressTextBox me@example.com\ntype PhoneNumberTextBox 5550100\n" +
					"click InternetUnlockButton\nNo\nclick ExitButton\nclick ExitButton\nNo\nOK\n", "http://127.0.0.1:" + iPort);

				Assert.Contains("Please fill in the following information:\n  \n  License Key\n  Email Address\n  Phone Number\n", output);
				Assert.Contains("The online unlock process returned that your license is invalid or revoked.", output);
				// The server logs each request it handles on standard error, so the line after
				// "listening" is the request the app sent.
				stand.Kill();
				Assert.Contains("GET http://activation.vendor.example/Activate.aspx?", stand.StandardError.ReadLine());
			}
			finally
			{
				// If an assert fails before the Kill above, this still stops the server.
				if (!stand.HasExited)
					stand.Kill();
			}
			var licence = Licence();
			// After the refusal, the stored status is 3 and no licence key or expiry date has been
			// kept.
			Assert.Equal(3, licence.GetLicenseStatus());
			Assert.Equal(string.Empty, licence.GetLicenseKey());
			Assert.Equal(string.Empty, licence.GetExpiryDate());
		}

		[Fact]
		public void OfflineUnlockRefusesAMadeUpCodeAndCancelRestoresTheFirstLayout()
		{
			// The first two shows bracket a refused offline attempt, and Exit returns the dialog
			// to how it first looked. The third show is the Unlock Help window, which OkButton
			// closes.
			string output = m_App.RunProgram("show\nclick OfflineUnlockButton\n" +
				"type LicenseKeyTextBox KEY-1234\ntype EmailAddressTextBox me@example.com\ntype PhoneNumberTextBox 5550100\n" +
				"type ActivationCodeTextBox 12F3456789ABCDEF\nclick OfflineUnlockButton\nOK\nclick ExitButton\nshow\n" +
				"click UnlockHelpButton\nshow\nclick OkButton\nclick ExitButton\nNo\nOK\n");

			Assert.Contains("[alert] TopScore Pro\n  Invalid License.", output);
			var shows = App.Shows(output);
			Assert.Equal(shows[0], shows[1]);
			Assert.Contains("window \"Unlock Help\"", shows[2]);
			Assert.NotEqual(1, Licence().GetLicenseStatus());
		}

		[Fact]
		public void LicenceLibraryStaysUnlicensedForAFreshFolderAndACodeThatIsNotAnActivationCode()
		{
			// A new empty folder next to the bundle, holding no licence data.
			string folder = Path.Combine(Path.GetDirectoryName(m_App.BundlePath), "licence");
			Directory.CreateDirectory(folder);
			var licence = new CAppLicControl { ApplicationCode = "TSPDAT", Path = folder };

			licence.ActivateSecurity();
			Assert.NotEqual(1, licence.GetLicenseStatus());

			licence.SetActivationCode("not-an-activation-code");
			// A code that is not an activation code must not turn the status to 1, either from
			// ActivateSecurity or afterwards.
			Assert.NotEqual(1, licence.ActivateSecurity());
			Assert.NotEqual(1, licence.GetLicenseStatus());
			Assert.Equal(string.Empty, licence.GetExpiryDate());
		}
	}
}
