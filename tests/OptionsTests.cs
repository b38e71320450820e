/*
 * Opens the Options dialog modally through App.Modal and drives it with typed commands. Options
 * then reads t_Options back as one slash-joined row, to check either what OK saved or that nothing
 * was saved. The clear-scores test first seeds a score and an answered question so there is
 * something to clear.
 */
using System;
using Xunit;

namespace TopScorePro.Tests
{
	/// <summary>The Options dialog, opened as its menu handler opens it.</summary>
	public class OptionsTests : IDisposable
	{
		readonly App m_App = new App();

		public void Dispose() { m_App.Dispose(); }

		string Options()
		{
			// Joins the five columns of the first t_Options row with "/". For the shipped data
			// this gives "1/0/Complete Test/4:15:00/1", as the refusal test shows.
			return string.Join("/", m_App.Rows("SELECT EnableTimer, EnablePaceSetter, TestSelected, TimeAllotted, TestNumber FROM t_Options")[0]);
		}

		[Fact]
		public void OptionsShowTheSavedChoicesCoupleTimerAndPaceSetterAndSave()
		{
			// Choosing Biology and turning Pace Setter on shows a time of 0:36 (shows[1]). Turning
			// Timer off also turns Pace Setter off (shows[2]). Pace Setter is then turned back on,
			// 0:40 is typed, and OK saves.
			var output = m_App.Modal(() => new OptionsController(), "show\nselect TestSelectedCombo Biology\nclick PaceSetterCheckBox\nshow\n" +
				"click TimerCheckBox\nshow\nclick PaceSetterCheckBox\ntype TimeTextBox 0:40\nclick OKButton\n");
			var shows = App.Shows(output);

			Assert.Contains("popup TestNumberCombo \"1\" items: 1\n", shows[0]);
			Assert.Contains("popup TestSelectedCombo \"Complete Test\" items: Complete Test | Natural Science | Biology | Chemistry | Organic Chemistry | Perceptual Ability | Reading Comprehension | Quantitative Reasoning\n", shows[0]);
			Assert.Contains("checkbox TimerCheckBox \"Enable Timer\" [on]", shows[0]);
			Assert.Contains("checkbox PaceSetterCheckBox \"Enable Pace Setter\" [off]", shows[0]);
			Assert.Contains("textbox TimeTextBox \"4:15\"", shows[0]);
			Assert.Contains("textbox TimeTextBox \"0:36\"", shows[1]);
			Assert.Contains("checkbox PaceSetterCheckBox \"Enable Pace Setter\" [on]", shows[1]);
			Assert.Contains("checkbox TimerCheckBox \"Enable Timer\" [off]", shows[2]);
			Assert.Contains("checkbox PaceSetterCheckBox \"Enable Pace Setter\" [off]", shows[2]);
			// EnableTimer is saved as 1 although Timer was last turned off, so turning Pace Setter
			// back on turned Timer on as well. The time is stored as 00:40:00.
			Assert.Equal("1/1/Biology/00:40:00/1", Options());
		}

		[Fact]
		public void OptionsRefuseATimeTheyCannotReadAndSaveNothing()
		{
			// "1:5" cannot be read as a time. The alert titled OK_Click is dismissed with OK, and
			// windows then lists what is still open.
			var output = m_App.Modal(() => new OptionsController(), "select TestSelectedCombo Biology\ntype TimeTextBox 1:5\nclick OKButton\nOK\nwindows\n");

			Assert.Contains("[alert] OK_Click", output);
			Assert.DoesNotContain("(Options)", output.Substring(output.LastIndexOf("> windows")));
			// The row still matches the shipped data, so nothing from this session was saved.
			Assert.Equal("1/0/Complete Test/4:15:00/1", Options());
		}

		[Fact]
		public void ClearScoresEmptiesTheScoresClearsTheAnswersAndDisablesItself()
		{
			// One score row, plus question 1 given an answer, a mark, a correct flag and a time,
			// so that Clear Scores has something to reset.
			m_App.Rows("INSERT INTO t_Scores VALUES (1, 'Biology', 'now', '50.00%', 15, 20, 20);" +
				"UPDATE t_Questions SET Answer='C', CorrectlyAnswered=1, Marked=1, TimeToAnswer='1899-12-30 00:01:00' WHERE QuestionOrder=1");
			var output = m_App.Modal(() => new OptionsController(), "click ClearScoresButton\nshow\nclick CancelButton\n");

			Assert.Contains("button ClearScoresButton \"Clear Scores\" (disabled)", App.Shows(output)[0]);
			Assert.Equal(0L, m_App.Scalar("SELECT COUNT(*) FROM t_Scores"));
			// The cleared state is an empty Answer, zero for Marked and CorrectlyAnswered, and
			// TimeToAnswer at '1899-12-30 00:00:00'.
			Assert.Equal(0L, m_App.Scalar("SELECT COUNT(*) FROM t_Questions WHERE Answer<>'' OR Marked<>0 OR CorrectlyAnswered<>0 OR TimeToAnswer<>'1899-12-30 00:00:00'"));
		}
	}
}
