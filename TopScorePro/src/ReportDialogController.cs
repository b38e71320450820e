/*
 * Builds an HTML report from the SQLite database and shows it in a web view that can be printed.
 * The parameterless constructor leaves the section name empty, so AwakeFromNib builds a summary of
 * every row in t_scores. The two-argument constructor stores a test number and section, so it
 * lists that section's questions from t_questions instead. Both builders concatenate the HTML in a
 * string, shrink the text and load it with the bundle's Resources folder as base URL, and the
 * print button is wired after loading.
 */
using System;
using System.Linq;
using System.IO;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.WebKit;
using Mono.Data.Sqlite;

namespace TopScorePro
{
	[Register ("ReportDialogController")]
	public partial class ReportDialogController : NSWindowController
	{
		#region Members
		/// <summary>
		/// An empty string selects the overall summary, and any other value, null included, selects
		/// the per-test report.
		/// </summary>
		string m_sTest;
		int m_iTestNumber;
		#endregion
		
		#region Constructors
		
		// Called when created from unmanaged code
		public ReportDialogController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ReportDialogController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ReportDialogController () : base ("ReportDialog") 
		{
			//means we are doing an overall report
			m_sTest = string.Empty;
			// Not read by the summary report; only TestReport uses the test number.
			m_iTestNumber = 0;
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public ReportDialogController (int iTestNum, string sTest) : base ("ReportDialog")
		{
			m_iTestNumber = iTestNum;
			// A null section still leads to TestReport, because null is not equal to string.Empty;
			// TestReport then treats it as an empty section name.
			m_sTest = sTest;
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		
		
		#region MyMethods
		//strongly typed window accessor
		public new ReportDialog Window {
			get {
				return (ReportDialog)base.Window;
			}
		}
		#endregion
		
		#region Override methods
		/// <summary>
		/// Each report builder catches and shows its own errors, so this handler's printer message
		/// only covers failures in the base call and the print button wiring.
		/// </summary>
		public override void AwakeFromNib ()
		{
			try
			{
				base.AwakeFromNib ();
				
				//which window should we load
				if(m_sTest == string.Empty)
				{
					//overall score report
					ScoreSummaryReport();
				}
				else
				{
					TestReport();
				}
				
				//Print Dialog
				PrintToolbarButton.Activated += delegate 
				{
					// Prints the document view of the frame that holds the loaded report, so the
					// printout matches what is on screen.
					ReportWebView.MainFrame.FrameView.DocumentView.Print(this);
				};
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("You need a printer to be installed before you can view reports. Please install printer drivers or a pdf printer.\n\n" + ex.Message, "Reporting error");	
			}
		}
		
		//here we build the report to go in the webview
		private void ScoreSummaryReport()
		{
			try
			{
				// DateTime.Now is turned into text with the current culture's date and time
				// format.
				string sHTML = "<font face='Lucida Grande'><div align='center' style='font-size:11px'><h1>Score Summary</h1></div><div align='right' style='font-size:8px'>" + DateTime.Now + "</div>";
				
				sHTML += "<hr/>";
				
				sHTML += "<i><p>&nbsp;&nbsp;EXAMINEE'S REPORT OF SCORES</p></i>";
				
				sHTML += "<div align='center'><table border='1'>";
				sHTML += "<tr><th>Test Number</th><th>Test Section</th><th>Time Taken</th><th>Percent Correct</th><th>Standard Score</th><th>Correct</th><th>Incorrect</th></tr>";
				
				//handles all database connection
				CDatabase theDatabase = new CDatabase();
				
				// There is no ORDER BY, so rows appear in whatever order SQLite returns them.
				SqliteDataReader theReader = theDatabase.GetReader("Select * FROM t_scores");
				
				while(theReader.Read())
				{
					sHTML += "<tr>";
					sHTML += "<td>" + theReader["TestNumber"].ToString() + "</td>";
					sHTML += "<td>" + theReader["TestSection"].ToString() + "</td>";
					// The Time Taken column is filled from the TimeStamp field.
					sHTML += "<td>" + theReader["TimeStamp"].ToString() + "</td>";
					sHTML += "<td>" + theReader["PercentCorrect"].ToString() + "</td>";
					sHTML += "<td>" + theReader["StandardScore"].ToString() + "</td>";
					// The Correct column shows RawScore, next to the count of incorrect answers.
					sHTML += "<td>" + theReader["RawScore"].ToString() + "</td>";
					sHTML += "<td>" + theReader["NumberIncorrect"].ToString() + "</td>";
					sHTML += "</tr>";
				}
				
				sHTML += "</table></div>";
				
				sHTML += "<hr />";
				
				sHTML += "<i><p style='font-size:8px'>This score report neither represents nor predicts actual performance of the examinee in the actual test.</p></i>";
				
				sHTML += "<br />www.testprep-publisher.example";
				sHTML += "</font>";
				
				// The web view's text is made one step smaller each time a report is built.
				ReportWebView.MakeTextSmaller(this);
				
				// The base URL lets relative references in the HTML resolve against files in the
				// app bundle's Resources folder.
				ReportWebView.MainFrame.LoadHtmlString(sHTML, new NSUrl(Path.Combine(NSBundle.MainBundle.BundlePath,"Contents/Resources"),true));
				
				// The reader is closed before its connection.
				theReader.Close();
				theDatabase.Connection.Close();
				theDatabase = null;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Score Summary Error");	
			}
		}
		
		//here we build a test report
		private void TestReport()
		{
			CDatabase theDatabase = null;
			SqliteDataReader theReader = null;
			try
			{
				string sHTML = "<font face='Lucida Grande'><div align='center' style='font-size:11px'>Test Number: <b>" + m_iTestNumber + "</b>&nbsp;&nbsp;&nbsp;Section: <b>" + m_sTest + "</b></div>";
				
				sHTML += "<div align='center' style='font-size:11px'><table border='1' cellspacing='0'>";
				sHTML += "<tr><th>Number</th><th>Answer</th><th>Correct Answer</th><th>Correct?</th><th>Time to Answer</th><th>General Topic</th><th>Sub Topic</th></tr>";
				
				//handles all database connection
				theDatabase = new CDatabase();
				
				// Single quotes are doubled so a section name such as O'Neil becomes 'O''Neil' and
				// stays inside the SQL literal. Rows whose topic is Instructions are left out, and
				// questions are listed in QuestionOrder.
				theReader = theDatabase.GetReader("Select * FROM t_questions WHERE TestNumber=" + m_iTestNumber + " AND TestSection='" + (m_sTest ?? string.Empty).Replace("'", "''") + "' AND GeneralTopic <> 'Instructions' ORDER BY QuestionOrder");
				
				while(theReader.Read())
				{
					sHTML += "<tr>";
					sHTML += "<td>" + theReader["QuestionOrder"].ToString() + "</td>";
					sHTML += "<td>" + theReader["Answer"].ToString() + "</td>";
					sHTML += "<td>" + theReader["CorrectAnswer"].ToString() + "</td>";
					// CorrectlyAnswered is converted with Convert.ToBoolean, so the stored value
					// decides between Yes and No.
					if(Convert.ToBoolean(theReader["CorrectlyAnswered"]))
						sHTML += "<td>Yes</td>";
					else
						sHTML += "<td>No</td>";
					// Only the time of day is shown; a stored 00:01:35 prints as 00:01:35 with no
					// date part.
					sHTML += "<td>" + Convert.ToDateTime(theReader["TimeToAnswer"]).ToString("HH:mm:ss") + "</td>";
					sHTML += "<td>" + theReader["GeneralTopic"].ToString() + "</td>";
					sHTML += "<td>" + theReader["SubTopic"].ToString() + "</td>";
					sHTML += "</tr>";
				}
				
				sHTML += "</table></div>";
				
				sHTML += "<br />www.testprep-publisher.example";
				sHTML += "</font>";
				
				ReportWebView.MakeTextSmaller(this);
				
				ReportWebView.MainFrame.LoadHtmlString(sHTML, new NSUrl(Path.Combine(NSBundle.MainBundle.BundlePath,"Contents/Resources"),true));
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Test Report Error");	
			}
			finally
			{
				// Closed whether or not the report was built, so a row that fails conversion
				// leaves neither the reader nor the connection open.
				if(theReader != null)
					theReader.Close();
				// The checks skip cleanup when the constructor or GetReader threw before
				// assigning.
				if(theDatabase != null)
					theDatabase.Connection.Close();
				theDatabase = null;
			}
		}
		#endregion
		
		#region Outlets for Views
		//simple WebView from Xcode
		[Outlet]
		WebView ReportWebView { get; set; }
		[Outlet]
		NSButton PrintToolbarButton { get; set; }
		#endregion
		
		/// <summary>
		/// Each outlet is disposed and then set to null, so a second call finds null and skips it.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			//Print button
			if(PrintToolbarButton != null)
			{
				PrintToolbarButton.Dispose();
				PrintToolbarButton = null;
			}
			//WebView
			if(ReportWebView != null)
			{
				ReportWebView.Dispose();
				ReportWebView = null;
			}
		}
	}
}
