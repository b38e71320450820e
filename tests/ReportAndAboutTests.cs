/*
 * Opens the reports, About with Tech Support, and the main menus the way App.Start and App.Modal
 * do, then reads what the shows and print commands wrote. A web view prints the text of its HTML,
 * where table cells end in " | " and each row becomes one line. That is why report rows are
 * matched as pipe-separated lines with the trailing pipe trimmed. The guides test looks for the
 * shipped help files inside the copied bundle.
 */
using System;
using System.IO;
using MonoMac.AppKit;
using Xunit;

namespace TopScorePro.Tests
{
	/// <summary>The reports, About and Tech Support, and the guides, opened as their menu handlers open them.</summary>
	public class ReportAndAboutTests : IDisposable
	{
		readonly App m_App = new App();

		public void Dispose() { m_App.Dispose(); }

		[Fact]
		public void ScoreSummaryShowsEachScoreRowAndPrintsIt()
		{
			// Both score rows carry a fixed date string, so the printed row text can be matched
			// exactly.
			m_App.Rows("INSERT INTO t_Scores VALUES (1, 'Biology', '2026-12-14 10:00 AM', '75.00%', 21, 30, 10);" +
				"INSERT INTO t_Scores VALUES (1, 'Academic Average', '2026-12-14 10:00 AM', '60.00%', 19, 60, 40)");
			// The report window is brought to the front rather than run modally, so the main loop
			// goes on to run the show and print commands.
			var output = m_App.Start("show\nclick PrintToolbarButton\n", app => new ReportDialogController().Window.MakeKeyAndOrderFront(app));

			string report = App.Shows(output)[0];
			Assert.Contains("Score Summary", report);
			Assert.Contains("1 | Biology | 2026-12-14 10:00 AM | 75.00% | 21 | 30 | 10\n", report);
			Assert.Contains("1 | Academic Average | 2026-12-14 10:00 AM | 60.00% | 19 | 60 | 40\n", report);
			Assert.Contains("[print]\n  web ReportWebView:", output);
			// The printed copy also carries the report rows, found in the text after "[print]".
			Assert.Contains("1 | Biology | 2026-12-14 10:00 AM | 75.00% | 21 | 30 | 10", output.Substring(output.IndexOf("[print]")));
		}

		[Fact]
		public void TestDetailsListEachQuestionOfTheChosenSection()
		{
			// Biology question 1 is answered correctly with a time of 1:35, and question 2 is
			// answered wrongly. All other questions keep their shipped values.
			m_App.Rows("UPDATE t_Questions SET Answer='C', CorrectlyAnswered=1, TimeToAnswer='1899-12-30 00:01:35' WHERE TestSection='Biology' AND QuestionOrder=1;" +
				"UPDATE t_Questions SET Answer='A' WHERE TestSection='Biology' AND QuestionOrder=2");
			var output = m_App.Modal(() => new SelectReportDialogController(), "show\nselect TestSectionCombo Biology\nclick RunReportButton\nshow\n");
			var shows = App.Shows(output);

			Assert.Contains("popup TestNumberCombo \"1\"", shows[0]);
			Assert.Contains("Test Number: 1 Section: Biology", shows[1]);
			// Reading the two rows together, the columns are: order, the answer given, the correct
			// answer, Yes or No, the time shown as hh:mm:ss, the section and a topic.
			Assert.Contains("1 | C | C | Yes | 00:01:35 | Biology | Cell Biology\n", shows[1]);
			Assert.Contains("2 | A | B | No | 00:00:00 | Biology |", shows[1]);
			// Question 40 was never answered, so its answer column is empty.
			Assert.Contains("40 | | ", shows[1]);
			Assert.DoesNotContain("Instructions", shows[1]);
		}

		[Fact]
		public void AboutShowsVersionAndExamTypeAndTechSupportTextFollowsTheExamType()
		{
			// DAT is the shipped exam type. After TestType is changed to OAT, the dialog is opened
			// again and both windows are shut with close.
			var dat = App.Shows(m_App.Modal(() => new AboutDialogController(), "show\nclick TechSupportButton\nshow\nclick OkButton\nclick OkButton\n"));
			m_App.Rows("UPDATE t_System SET TestType='OAT'");
			var oat = App.Shows(m_App.Modal(() => new AboutDialogController(), "click TechSupportButton\nshow\nclose\nclose\n"));

			Assert.Contains("text VersionNumber \"1.0.1\"", dat[0]);
			Assert.Contains("text TestType \"DAT\"", dat[0]);
			Assert.Contains("text TestLabel \"DAT\"", dat[1]);
			// Only the part from MessageText on is searched, so the DAT found there comes from the
			// Tech Support message and not from the label above it.
			Assert.Contains("DAT", dat[1].Substring(dat[1].IndexOf("MessageText")));
			Assert.Contains("text TestLabel \"OAT\"", oat[0]);
			Assert.Contains("prospective optometry student", oat[0]);
		}

		[Fact]
		public void HelpGuidesShipWhereTheHelpMenuOpensThem()
		{
			var output = m_App.Start("menus\n");
			// The guides folder path inside the copied bundle's resources.
			string guides = Path.Combine(m_App.BundlePath, "Contents/Resources/TopScore Pro Study Stuff");

			foreach (var guide in new[] { "TSPTutorial.pdf", "Prepare4dat.pdf", "Gettingin2ds.pdf", "Study4dat.pdf", "prepareoat.rtf", "gettingin2os.rtf", "studyoat.rtf", "preparepcat.rtf", "gettingin2ps.rtf", "studypcat.rtf" })
				Assert.True(File.Exists(Path.Combine(guides, guide)), guide);
			Assert.True(File.Exists(Path.Combine(guides, "carve/carving.html")));
			// The menus printed at start include a Help menu.
			Assert.Contains("\nHelp\n", output);
			Assert.DoesNotContain("Preparing for the DAT", output);
		}
	}
}
