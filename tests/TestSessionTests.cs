/*
 * Drives test sessions through App.TakeTest, which starts a DAT session on the main window, then
 * checks the shows and what t_Questions and t_Scores hold afterwards. Section sets t_Options so a
 * session covers one section, and Answer reads a question back as "answer/correct flag". The wait
 * command advances the clock in seconds, key types a shortcut, and a bare OK, Ok, Cancel or No
 * answers the next alert. A second session always runs on a separate App bundle. The timer test
 * reads a private field by reflection to see whether the timer has stopped.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Xunit;

namespace TopScorePro.Tests
{
	/// <summary>Taking a test, begun behind the licence check as the Start Test handler begins it.</summary>
	public class TestSessionTests : IDisposable
	{
		readonly App m_App = new App();

		public void Dispose() { m_App.Dispose(); }

		void Section(string section, bool timer = true, bool pacer = false)
		{
			// By default the timer is on and Pace Setter is off. The section name is placed
			// straight into the SQL text.
			m_App.Rows("UPDATE t_Options SET TestSelected='" + section + "', EnableTimer=" + (timer ? 1 : 0) + ", EnablePaceSetter=" + (pacer ? 1 : 0));
		}

		/// <summary>A second session runs on its own bundle: the first one's readers keep its database locked.</summary>
		static string[] TakeTestInAnotherBundle(string section, string commands)
		{
			// using removes the second bundle afterwards, while the first bundle stays in place
			// for its own checks.
			using (var other = new App())
			{
				other.Rows("UPDATE t_Options SET TestSelected='" + section + "'");
				return App.Shows(other.TakeTest(commands));
			}
		}

		string Answer(string section, int order)
		{
			// Gives "C/1" for a correct answer C and "A/0" for a wrong A. An unanswered question
			// gives "/0".
			return m_App.Scalar("SELECT Answer || '/' || CorrectlyAnswered FROM t_Questions WHERE TestSection='" + section + "' AND QuestionOrder=" + order).ToString();
		}

		[Fact]
		public void AnswersByClickAndKeyAreKeptThroughNextPreviousMarkAndReview()
		{
			Section("Biology");
			// Question 1 is answered by click, question 2 by key B, and key M marks question 2.
			// Question 3 is answered by click, and key N moves to question 4. From there, 36 Nexts
			// reach question 40 and a 37th opens the review screen.
			var shows = App.Shows(m_App.TakeTest("show\nclick NextButton\nclick TextOptionC\nclick NextButton\nkey B\nclick NextButton\n" +
				"click PreviousButton\nshow\nkey M\nclick NextButton\nclick TextOptionA\nkey N\n" + App.Repeat("click NextButton", 37) +
				"show\nclick ReviewMarkedButton\nshow\nclick ReviewButton\nclick ReviewUnansweredButton\nshow\nclick ReviewButton\n" +
				"row ReviewTableView 0\nshow\nclick ReviewButton\nrow ReviewTableView 2\nshow\n" +
				"click ReviewButton\nclick ReviewUnansweredButton\nclick TextOptionA\nclick NextButton\nclick NextButton\nclick PreviousButton\nshow\n"));

			// The first show is the section's intro page, before question 1.
			Assert.Contains("This part contains 40 questions", shows[0]);
			Assert.Contains("QuestionNumberLabel \"Question 2 of 40\"", shows[1]);
			Assert.Contains("radio TextOptionB \"B\" [on]", shows[1]);
			Assert.Contains("ReviewMarkedButton \"Review Marked \n(1 Item)\"", shows[2]);
			// 37 is 40 questions minus the three answered so far.
			Assert.Contains("ReviewUnansweredButton \"Review Incomplete \n(37 Items)\"", shows[2]);
			Assert.Contains("row 0: 1 |  | C\n", shows[2]);
			// Review rows read question number, the mark tick, then the answer given.
			Assert.Contains("row 1: 2 | ✔ | B\n", shows[2]);
			Assert.Contains("row 2: 3 |  | A\n", shows[2]);
			Assert.Contains("row 3: 4 |  | \n", shows[2]);
			Assert.Contains("Question 2 of 40", shows[3]);
			Assert.Contains("MarkButton \"Unmark\"", shows[3]);
			Assert.Contains("Question 4 of 40", shows[4]);
			Assert.Contains("Question 1 of 40", shows[5]);
			Assert.Contains("radio TextOptionC \"C\" [on]", shows[5]);
			Assert.Contains("Question 3 of 40", shows[6]);
			// Question 4, answered in Review Incomplete, leaves that list; Previous from 6 goes to 5.
			Assert.Contains("Question 5 of 40", shows[7]);
			// The correct flags show C for question 1 and B for question 2 were right, while A for
			// questions 3 and 4 was wrong.
			Assert.Equal("C/1", Answer("Biology", 1));
			Assert.Equal("B/1", Answer("Biology", 2));
			Assert.Equal("A/0", Answer("Biology", 3));
			Assert.Equal("A/0", Answer("Biology", 4));
			Assert.Equal("/0", Answer("Biology", 5));
		}

		[Fact]
		public void GoToQuestionTakesANumberAndRefusesTextOrANumberPastTheLast()
		{
			Section("Biology");
			// Question 1 is answered first. The Go box then gets "abc", then 41 (one past the last
			// of 40), then 12.
			var output = m_App.TakeTest("click NextButton\nclick TextOptionC\nmenu Question Number\ntype QuestionNumberTextBox abc\nclick GoButton\nOK\n" +
				"type QuestionNumberTextBox 41\nclick GoButton\nOK\nmenu Question Number\ntype QuestionNumberTextBox 12\nclick GoButton\nshow\n");

			Assert.Contains("[alert] Error!\n  Not a number!", output);
			Assert.Contains("[alert] TopScore Pro\n  Invalid question number.", output);
			Assert.Contains("Question 12 of 40", App.Shows(output)[0]);
			// Jumping by number leaves question 1's answer as it was.
			Assert.Equal("C/1", Answer("Biology", 1));
		}

		[Fact]
		public void SolutionShowsNotAnsweredIncorrectOrCorrectWithTheSolutionText()
		{
			Section("Biology");
			// Solution is opened three times on question 1: unanswered, after a wrong A, and after
			// the correct C. close shuts the Solution window each time, and the third time it is
			// printed first.
			var output = m_App.TakeTest("click NextButton\nclick SolutionButton\nshow\nclose\n" +
				"click TextOptionA\nclick SolutionButton\nshow\nclose\nclick TextOptionC\nclick SolutionButton\nshow\nclick PrintButton\nclose\n" +
				"click NextButton\nshow\n");
			var shows = App.Shows(output);

			Assert.Contains("CorrectOrNotLabel \"Not answered\" (orange)", shows[0]);
			Assert.Contains("CorrectOrNotLabel \"Incorrect\" (red)", shows[1]);
			Assert.Contains("CorrectOrNotLabel \"Correct\" (green)", shows[2]);
			Assert.Contains("CorrectAnswerLabel \"C\"", shows[2]);
			Assert.Contains("Oxidative phosphorylation takes place on the inner membrane", shows[2]);
			Assert.Contains("[print] window \"Solution\"\n  text \"Test Number\"", output);
			Assert.DoesNotContain("SolutionButton", shows[3]);
			Assert.Equal("C/1", Answer("Biology", 1));
		}

		[Fact]
		public void ExhibitsOpenThePeriodicTableAndTheReadingPassage()
		{
			Section("Chemistry");
			// Reading Comprehension runs in another bundle because the first session keeps this
			// database locked.
			var chemistry = App.Shows(m_App.TakeTest("click NextButton\nshow\nclick ExhibitButton\nshow\n"));
			var reading = TakeTestInAnotherBundle("Reading Comprehension", "click NextButton\nshow\nclick ExhibitButton\nshow\n");

			Assert.Contains("ExhibitInstructionsLabel \"(Click on the EXHIBIT button to view the Periodic Table of Elements)\"", chemistry[0]);
			Assert.Contains("window \"Periodic Table\"\n  image PeriodicTable", chemistry[1]);
			// The passage shows both in the question window's browser and, after Exhibit, in the
			// Reading Comprehension window.
			Assert.Contains("web ReadCompBrowser:\n      The Hardest Tissue", reading[0]);
			Assert.Contains("window \"Reading Comprehension\"\n  web ReadingCompBrowser:\n      The Hardest Tissue", reading[1]);
		}

		[Fact]
		public void StandaloneChemistrySectionsNumberTheirQuestionsFromOne()
		{
			Section("Chemistry");
			// Go to question 5 checks that numbering by number also counts within the section.
			var chemistry = App.Shows(m_App.TakeTest("click NextButton\nshow\nmenu Question Number\ntype QuestionNumberTextBox 5\nclick GoButton\nshow\n"));
			var organic = TakeTestInAnotherBundle("Organic Chemistry", "click NextButton\nshow\n");

			Assert.Contains("Question 1 of 30", chemistry[0]);
			Assert.Contains("Question 5 of 30", chemistry[1]);
			// The label counts from 1 even though this question's own text reads 45.
			Assert.Contains("Chemistry question 45", chemistry[1]);
			Assert.Contains("Question 1 of 30", organic[0]);
		}

		[Fact]
		public void TimerCountsDownPausesResumesAndPacerShowsTheQuestionToBeOn()
		{
			Section("Biology", pacer: true);
			// The Biology time is 36:00 for 40 questions, which is 54 seconds each. After 540
			// seconds the clock shows 27:00 and 540 / 54 = 10 questions should be done, so the
			// pacer shows 11. The 100 seconds spent paused do not count. Another 60 seconds gives
			// 26:00 and 600 / 54 ≈ 11.1, so the pacer shows 12.
			var output = m_App.TakeTest("click NextButton\nwait 540\nshow\nmenu Pause Timer\nwait 100\nshow\nmenus\n" +
				"menu Resume Timer\nwait 60\nshow\nmenu Disable\nshow\n");
			var shows = App.Shows(output);

			Assert.Contains("TimerLabel \"Time Remaining 00:27:00\"", shows[0]);
			Assert.Contains("PacerQuestionLabel \"11\"", shows[0]);
			Assert.Contains("TimerLabel \"Time Remaining 00:27:00\"", shows[1]);
			Assert.DoesNotContain("PacerQuestionLabel", shows[1]);
			// While the timer is paused, Pause Timer is disabled and Resume Timer is enabled.
			Assert.Contains("Timer\n  Pause Timer (disabled)\n  Resume Timer\n", output);
			Assert.Contains("TimerLabel \"Time Remaining 00:26:00\"", shows[2]);
			Assert.Contains("PacerQuestionLabel \"12\"", shows[2]);
			// After Disable, the pacer label is gone.
			Assert.DoesNotContain("PacerQuestionLabel", shows[3]);
		}

		[Fact]
		public void WhenASectionsTimeRunsOutTheTestMovesToTheNext()
		{
			// No Section call, so the session runs the shipped Complete Test. Its first part has
			// 100 questions and 5400 seconds: 5399 seconds leave one second, and one more second
			// runs the time out. OK dismisses the alert, and the next part's section image shows.
			var shows = App.Shows(m_App.TakeTest("click NextButton\nwait 5399\nshow\nwait 1\nOK\nshow\n"));

			Assert.Contains("Time Remaining 00:00:01", shows[0]);
			Assert.Contains("Question 1 of 100", shows[0]);
			Assert.DoesNotContain("QuestionNumberLabel", shows[1]);
			Assert.Contains("image SectionImageView", shows[1]);

			// When the last section's time runs out the test ends, and leaves no timer running.
			TakeTestInAnotherBundle("Quantitative Reasoning", "click NextButton\nwait 2700\nOK\nOK\n");
			// SharedApplication.Delegate is the AppDelegate of the latest session, here the one in
			// the other bundle. Its private TestTimer field is read by reflection.
			var test = typeof(AppDelegate).GetField("testWindowController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NSApplication.SharedApplication.Delegate);
			Assert.False(((NSTimer)typeof(TestWindowController).GetField("TestTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(test)).IsValid);
		}

		[Fact]
		public void ReviewTableCellsFollowTheRowAskedForInAnyOrder()
		{
			// This connection stays open because the data source reads rows from the live reader
			// built on it.
			using (var connection = new SqliteConnection("data source=" + Path.Combine(m_App.MonoBundle, "TopScoreProData.db")))
			{
				connection.Open();
				// Question 2 is marked before the reader is built, so the marked column can show
				// the tick.
				m_App.Rows("UPDATE t_Questions SET Marked=1 WHERE TestSection='Biology' AND QuestionOrder=2");
				var source = new ReviewViewDataSource(new SqliteCommand("SELECT * FROM t_Questions WHERE TestSection='Biology' ORDER BY QuestionOrder", connection).ExecuteReader(), 40);
				var number = new NSTableColumn();
				number.HeaderCell.StringValue = "Question Number";
				var marked = new NSTableColumn();
				marked.HeaderCell.StringValue = "Marked";

				// Cells are asked for out of order (rows 0, 2, 0, 1), so each value has to come
				// from the row requested and not simply from the next row read. Columns are told
				// apart only by their header text.
				Assert.Equal("", source.ObjectValueForTableColumn(null, marked, 0).ToString());
				Assert.Equal("3", source.ObjectValueForTableColumn(null, number, 2).ToString());
				Assert.Equal("1", source.ObjectValueForTableColumn(null, number, 0).ToString());
				Assert.Equal("✔", source.ObjectValueForTableColumn(null, marked, 1).ToString());
				Assert.Equal("2", source.ObjectValueForTableColumn(null, number, 1).ToString());
			}
		}

		[Fact]
		public void CompleteTestRunsEverySectionAndTheBreakThenScoresIt()
		{
			// Standard scores chosen so that the Academic Average truncates (102 / 5), and no row
			// for Perceptual Ability's raw score, which then stores 0.
			m_App.Rows("UPDATE lt_StandardScores SET StandardScore=CASE TestSection WHEN 'Biology' THEN 22 WHEN 'Chemistry' THEN 19 " +
				"WHEN 'Organic Chemistry' THEN 20 WHEN 'Reading Comprehension' THEN 21 WHEN 'Quantitative Reasoning' THEN 20 ELSE 17 END;" +
				"DELETE FROM lt_StandardScores WHERE TestSection='Perceptual Ability' AND RawScore=1");
			// Biology question 1 gets C (correct) and question 2 gets A (wrong). The first Leave
			// Test is cancelled and the second is confirmed, ending the section with 98
			// unanswered. The break's OK and the final OK answer the alerts that follow.
			var output = m_App.TakeTest("click NextButton\nclick TextOptionC\nclick NextButton\nclick TextOptionA\nclick NextButton\n" +
				"menu Question Number\ntype QuestionNumberTextBox 100\nclick GoButton\nclick NextButton\nclick LeaveTestButton\nCancel\nclick LeaveTestButton\nOk\n" +
				"click NextButton\nkey C\n" + App.Repeat("click NextButton", 3) + "click LeaveTestButton\nOk\nOK\n" +
				"click NextButton\nclick ReadCompOptionB\n" + App.Repeat("click NextButton", 3) + "key L\nOk\n" +
				App.Repeat("click NextButton", 4) + "click LeaveTestButton\nOk\nOK\nwindows\nmenus\n");

			// 98 is 100 questions minus the two answered.
			Assert.Contains("WARNING: You have 98 unanswered items.", output);
			Assert.Contains("[alert] Break", output);
			Assert.Contains("[alert] Finished", output);
			// The finished test closes its window and brings back the Test Session menu.
			Assert.DoesNotContain("(TestWindow)", output.Substring(output.LastIndexOf("> windows")));
			Assert.Contains("Test Session", output.Substring(output.LastIndexOf("> menus")));
			var scores = m_App.Rows("SELECT TestSection, RawScore, NumberIncorrect, PercentCorrect, StandardScore FROM t_Scores WHERE TestNumber=1 ORDER BY rowid")
				.Select(r => string.Join("/", r)).ToArray();
			// Academic Average adds Biology, Chemistry, Organic Chemistry, Reading Comprehension
			// and Quantitative Reasoning. The raw score is 1+0+0+1+0 = 2 and the incorrect count
			// is 39+30+30+2+3 = 104, so it is 2 of 106, or 1.89%. Total Science is 1 of 100, or
			// 1.00%, and takes the ELSE standard score of 17.
			Assert.Equal(new[]
			{
				"Biology/1/39/2.50%/22", "Chemistry/0/30/0.00%/19", "Organic Chemistry/0/30/0.00%/20", "Total Science/1/99/1.00%/17",
				"Perceptual Ability/1/2/33.33%/0", "Reading Comprehension/1/2/33.33%/21", "Quantitative Reasoning/0/3/0.00%/20",
				"Academic Average/2/104/1.89%/20",
			}, scores);
		}

		[Fact]
		public void EndTestFromTheMenuKeepsTheAnswersAndWritesNoScores()
		{
			Section("Biology");
			// Print prints the test window. The first Stop Test is cancelled, so the window stays
			// open; question 2 is then answered B before the second Stop Test is confirmed.
			var output = m_App.TakeTest("click NextButton\nclick TextOptionC\nclick NextButton\nmenu Print\nmenu Stop Test\nCancel\nwindows\n" +
				"click TextOptionB\nmenu Stop Test\nOk\nwindows\nmenus\n");

			Assert.Contains("[print] window \"TopScore Pro® for the DAT\"", output);
			Assert.Contains("no scores will be calculated for this Test Session", output);
			Assert.Contains("(TestWindow)", output.Substring(output.IndexOf("> windows")));
			Assert.DoesNotContain("(TestWindow)", output.Substring(output.LastIndexOf("> windows")));
			// After stopping, the menus once more include Unlock.
			Assert.Contains("\nUnlock\n", output.Substring(output.LastIndexOf("> menus")));
			Assert.Equal("C/1", Answer("Biology", 1));
			Assert.Equal("B/1", Answer("Biology", 2));
			// Answers stay saved but no score rows are written.
			Assert.Equal(0L, m_App.Scalar("SELECT COUNT(*) FROM t_Scores"));
		}
	}
}
