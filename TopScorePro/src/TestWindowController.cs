/*
 * Runs one mock admission test session in a Cocoa window and records the student's answers and
 * scores in a SQLite database. StartSession reads the options row and fills m_arrSession with the
 * ordered session entries. DoSessionComponent then works through those entries one at a time,
 * building a section's queries, opening a forward-only reader in m_Reader and showing its first
 * row through GoToNextQuestion and AskQuestion. Next, Previous, Review, Go To and the solution
 * button all save the time spent and the chosen letter first, through UpdateQuestionTime and
 * CheckAnswer, and only then move the reader. When the reader runs out, EndOfSectionReview shows a
 * table, and LeaveTest moves on to the next entry; at "End", ScoreTest writes t_Scores rows and
 * EndTest closes the window. A one-second NSTimer drives the countdown, the pace setter and the
 * per-question clock, and all of these methods share state through the fields below.
 */
using System;
using System.Linq;

using System.Diagnostics;
using System.Drawing.Printing;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.WebKit;

using AppLicLibrary;
using Mono.Data.Sqlite;
using System.Data;

namespace TopScorePro
{
    /// <summary>
    /// The attribute registers the class with the Objective-C runtime under this name. That lets
    /// the TestWindow nib connect its outlets to the properties in the Outlets region and create
    /// the controller through the coder constructor.
    /// </summary>
    [Register("TestWindowController")]
    public class TestWindowController : NSWindowController
    {
        #region Windows API
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, UInt32 Msg, Int32 wParam, Int32 lParam);
        #endregion

        #region Variable Declarations

        /// <summary>
        /// The test number read from t_Options. Every question, marked, unanswered and scoring
        /// query filters t_Questions on it, and ScoreTest stores it in each t_Scores row it
        /// inserts.
        /// </summary>
        private int m_iTestNumber;
        /// <summary>
        /// Either a value containing "Complete", which selects the full section sequence for the
        /// test type, or the name of one section, which becomes the only entry before "End".
        /// StartSession and ScoreTest both test it the same way, so the sections that are scored
        /// match the sections that were run.
        /// </summary>
        private string m_sTestSelected;
        /// <summary>
        /// Set from lt_Tests.TimeAllotted each time a section starts and reduced by one second on
        /// each enabled tick. Pausing keeps its value untouched, which is how Resume continues from
        /// the same remaining time.
        /// </summary>
        private DateTime m_dtTestLength;
        /// <summary>
        /// The full length of the current section in seconds, fixed when the section starts. The
        /// pacer divides m_iTotalQuestions by it to get questions per second and subtracts the
        /// remaining seconds from it to get the time used.
        /// </summary>
        private long m_lTestLengthInSeconds;
        /// <summary>
        /// Index into m_arrSession of the entry being run. It only increases, through LeaveTest,
        /// the Break case and TimeoutNextComponent. AskQuestion, CheckAnswer and
        /// GetActualQuestionNumber read it to learn which section is on screen.
        /// </summary>
        private int m_iSessionComponent;
        /// <summary>
        /// After the string constructor it holds DAT, CDAT, OAT or PCAT, and it picks the window
        /// titles, the section sequence, the science queries, the scoring list and the help
        /// documents. The two framework constructors leave it empty.
        /// </summary>
        private string m_sTestType = string.Empty;


        /// <summary>
        /// The number of non-instruction rows in the current section. It is shown as the "of N" in
        /// the question label, used as the pacer's total, and used as the upper bound when a
        /// question number is typed into the Go To dialog.
        /// </summary>
        private int m_iTotalQuestions;

        /// <summary>
        /// Copied from t_Options.EnableTimer when the session starts. When it is false, Timer_Tick
        /// counts nothing and UpdateQuestionTime writes no time. The pause menu item invalidates
        /// the timer and leaves this flag unchanged.
        /// </summary>
        private bool m_bTimerEnabled;
        /// <summary>
        /// Copied from t_Options.EnablePaceSetter. The pace-setter menu items only hide or show the
        /// pacer's views, so Timer_Tick updates the pacer label only while this stays true.
        /// </summary>
        private bool m_bPacerEnabled;

        /// <summary>
        /// The forward-only reader whose current row is the item on screen. Nearly every method
        /// reads columns from it. It is repositioned only by opening a query again and reading
        /// forward, never by seeking.
        /// </summary>
        SqliteDataReader m_Reader;

        /// <summary>
        /// Rows read so far from m_Reader, instruction rows included. It is therefore a position in
        /// the query result, not the question number the student sees.
        /// </summary>
        private int m_iRecordCounter;
        /// <summary>
        /// The time spent on the current question during this visit. AskQuestion sets it to zero,
        /// each enabled tick adds a second, and UpdateQuestionTime adds its hour, minute and second
        /// parts to the stored TimeToAnswer.
        /// </summary>
        private DateTime m_dtQuestionTime;
        /// <summary>
        /// The query that navigation is currently walking: the full list, the marked list or the
        /// unanswered list. Previous and Go To reopen this query, not m_sAllQuestionSQL, so they
        /// stay inside the list the student chose.
        /// </summary>
        private string m_sQuestionSQL;
        /// <summary>
        /// The joined query over every row of the section, instruction pages included. While
        /// DoSessionComponent counts a section, it briefly holds the simpler counting query
        /// instead.
        /// </summary>
        private string m_sAllQuestionSQL;
        /// <summary>
        /// Same joined shape as the full query, limited to rows with Marked=1 and without
        /// instruction pages. It is rebuilt for each section.
        /// </summary>
        private string m_sMarkedSQL;
        /// <summary>
        /// Same joined shape as the full query, limited to rows whose Answer is empty or null and
        /// without instruction pages. It is rebuilt for each section.
        /// </summary>
        private string m_sUnansweredSQL;

        /// <summary>
        /// Set by EndOfSectionReview each time the review table is built. LeaveTest warns only when
        /// this is above zero, and it decides whether the Review Incomplete button is shown.
        /// </summary>
        private int m_iUnanswered;
        /// <summary>
        /// Set alongside m_iUnanswered. It decides whether the Review Marked button appears and
        /// what count its title shows.
        /// </summary>
        private int m_iMarked;

        /// <summary>
        /// The ordered session entries for the current test. Every branch of StartSession writes
        /// "End" after the last section, and reaching "End" stops DoSessionComponent before it
        /// reads any slot that was never filled.
        /// </summary>
        string[] m_arrSession = new string[7];

        /// <summary>
        /// The companion windows are created once in Initialize and reused for every question.
        /// AskQuestion closes the solution, periodic table and passage windows before each new item
        /// is shown.
        /// </summary>
        private PeriodicTableController periodicTable;
        private ReadingCompController readingComp;
        private SolutionDialogController solutionDialog;
        private AboutDialogController aboutDialog;
        /// <summary>
        /// The Go To dialog is run modally by GoToQuestionLaunchDialog and closed again once its
        /// number has been read.
        /// </summary>
        private GoToQuestionDialogController gotoQuestionDialog;

        /// <summary>
        /// A repeating one-second timer. It is invalidated on pause, on expiry and in EndTest. A
        /// new one is assigned on resume and after a timed-out section, because an invalidated
        /// NSTimer cannot be restarted.
        /// </summary>
        NSTimer TestTimer;

        // Database access
        private CDatabase m_database;

        /// <summary>
        /// The folder prefix for the help documents. Each help handler appends its own slash and
        /// file name to it.
        /// </summary>
        private string m_sPathToHelpFiles;

        #endregion

        #region Object Constructors
        /// <summary>
        /// Used when the runtime wraps an existing native object. The dialogs and database are
        /// created, but no title or labels are set, and m_sTestType stays empty.
        /// </summary>
        public TestWindowController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        /// <summary>
        /// Called when the controller is unarchived from a nib. It runs the same setup as the
        /// handle constructor and also leaves the test type empty.
        /// </summary>
        [Export("initWithCoder:")]
        public TestWindowController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        /// <summary>
        /// Initialize runs first so the dialogs and the database exist before anything uses them.
        /// An unknown test type shows a message and closes the window.
        /// </summary>
        public TestWindowController(string sTestType) : base("TestWindow")
        {
            Initialize();

            // The type is stored before the switch, so every later method sees it, even when the
            // default branch closes the window.
            m_sTestType = sTestType;

            // Reading Window here goes through the typed property below. Assigning the labels
            // assumes the TestWindow nib has been loaded and its outlets connected by this point.
            switch(sTestType)
            {
                case "DAT":
                    Window.Title = "TopScore Pro® for the DAT";
                    TestTypeLabel.StringValue = "TopScore Pro® for the DAT";
                    TestNameLabel.StringValue = "MOCK DENTAL ADMISSION TEST";
                    break;
                case "CDAT":
                    Window.Title = "TopScore Pro® for the Canadian DAT";
                    TestTypeLabel.StringValue = "TopScore Pro® for the DAT";
                    TestNameLabel.StringValue = "MOCK CANADIAN DENTAL APTITUDE TEST";
                    break;
                case "OAT":
                    Window.Title = "TopScore Pro® for the OAT";
                    TestTypeLabel.StringValue = "TopScore Pro® for the OAT";
                    TestNameLabel.StringValue = "MOCK OPTOMETRY ADMISSION TEST";
                    break;
                case "PCAT":
                    Window.Title = "TopScore Pro® for the PCAT";
                    TestTypeLabel.StringValue = "TopScore Pro® for the PCAT";
                    TestNameLabel.StringValue = "MOCK PHARMACY COLLEGE ADMISSION TEST";
                    break;
                // Any other type shows the message and closes the window. The controller object
                // still exists afterwards, with its fields at their defaults.
                default:
                    MessageBox.Show("You cannot use this application!", "TopScore Pro");
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Creates the database wrapper and every companion dialog. Each constructor calls this
        /// first, so later methods can rely on m_database and the dialogs without checking for
        /// null.
        /// </summary>
        private void Initialize()
        {
            m_database = new CDatabase();
            m_sPathToHelpFiles = "/TopScore Pro Study Stuff/";

            periodicTable = new PeriodicTableController();
            readingComp = new ReadingCompController();
            solutionDialog = new SolutionDialogController();
            aboutDialog = new AboutDialogController();
            gotoQuestionDialog = new GoToQuestionDialogController();
        }
        #endregion

        /// <summary>
        /// Hides the base Window with a typed version. The cast throws InvalidCastException if the
        /// nib's window is not a TestWindow, and the constructor and AwakeFromNib both go through
        /// this property.
        /// </summary>
        public new TestWindow Window
        {
            get { return (TestWindow)base.Window; }
        }

        /// <summary>
        /// Keys are handled on release and passed to TestWindow_KeyPress with no sender. The base
        /// class is not called, so the event goes no further.
        /// </summary>
        public override void KeyUp(NSEvent e)
        {
            TestWindow_KeyPress(null, e);
        }

        #region Windows Form generated code
        /// <summary>
        /// Runs once the nib's outlets are connected, which is the first point at which the
        /// buttons, matrices and table can have handlers attached. Each handler is attached here
        /// once.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Next, Previous and Review each save the time and the answer before moving the
            // reader. The Mark handler writes only the marked flag.
            NextButton.Activated += (sender, e) => NextButton_Click(sender, e);             
            PreviousButton.Activated += (sender, e) => PreviousButton_Click(sender, e);
            MarkButton.Activated += (sender, e) => MarkButton_Click(sender, e);
            ReviewButton.Activated += (sender, e) => ReviewButton_Click(sender, e);

            // The time and answer are saved before the dialog opens, so the dialog gets the result
            // code from CheckAnswer.
            SolutionButton.Activated += (sender, e) => {
                UpdateQuestionTime();
                int iAnswer = CheckAnswer();

                // Every value apart from the result code comes from the current row of m_Reader.
                // The question number passed is the one within the section from
                // GetActualQuestionNumber, not the raw QuestionOrder.
                solutionDialog.SetSolution(this, m_iTestNumber.ToString(), GetActualQuestionNumber().ToString(),
                    m_arrSession[m_iSessionComponent], m_Reader["CorrectAnswer"].ToString(), iAnswer,
                    Convert.ToDateTime(m_Reader["TimeToAnswer"]), m_Reader["GeneralTopic"].ToString(),
                    m_Reader["SubTopic"].ToString(), m_Reader["Solution_Text"].ToString());
                
                // The dialog is brought forward without blocking, so the test window stays usable
                // while the solution is open. The Go To dialog, by contrast, runs modally.
                solutionDialog.Window.MakeKeyAndOrderFront(this);
            };
             
            // ExhibitButton_Click uses the button's title to decide between launching the
            // calculator and opening an exhibit window.
            ExhibitButton.Activated += (sender, e) => ExhibitButton_Click(sender, e);

            // The timer is created whether timing is on or not. Timer_Tick checks m_bTimerEnabled
            // itself.
            TestTimer = NSTimer.CreateRepeatingScheduledTimer(1,()=>Timer_Tick());

            // This button is only visible on the review table. ClearQuestionView hides it and
            // EndOfSectionReview shows it again.
            LeaveTestButton.Activated += (sender, e) => LeaveTest();

            // Choosing in one option matrix clears the other, so only one letter is ever on for
            // CheckAnswer to read.
            TextOptions.Activated += (sender, e) => ImageOptions.DeselectAllCells();
            ImageOptions.Activated += (sender, e) => TextOptions.DeselectAllCells();
            // Both review buttons switch m_sQuestionSQL to a filtered list. A click on the review
            // table sets it back to the full list.
            ReviewUnansweredButton.Activated += (sender, e) => ReviewUnansweredButton_Click(sender, e);
            ReviewMarkedButton.Activated += (sender, e) => ReviewMarkedButton_Click(sender, e);

            ReviewTableView.Activated += (sender, e) =>
            {
                // The clicked row maps to question number row + 1; a click outside the rows gives
                // -1 and does nothing. Setting m_sQuestionSQL back to the full list makes the jump
                // search all questions in the section, not a filtered list.
                if (ReviewTableView.ClickedRow >= 0)
                {
                    // The Review button is shown again so the student can get back to the table
                    // after the jump.
                    ReviewButton.Hidden = false;
                    m_sQuestionSQL = m_sAllQuestionSQL;
                    GoToQuestionNumber(ReviewTableView.ClickedRow + 1);
                }
            };


            Window.Delegate = new TestWindowDelegate(ref m_database);
        }
        #endregion Windows Form generated code

        #region Class Methods
        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. A null becomes empty.
        /// </summary>
        private static string EscapeSqlText(string sValue)
        {
            return (sValue == null) ? string.Empty : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Leaving moves on to the next session entry. When items are unanswered, the student must
        /// confirm first.
        /// </summary>
        private void LeaveTest()
        {
            try
            {
                string sMessage = string.Empty;
                bool bAnswer = true;

                if (m_iUnanswered > 0)
                {
                    // For example, a count of 1 gives "1 unanswered item", and 3 gives "3
                    // unanswered items".
                    sMessage = "WARNING: You have " + m_iUnanswered.ToString() + " unanswered item" + ((m_iUnanswered <= 1)? string.Empty: "s") + ".\n\n";
                    sMessage += "Select OK to leave the test.\n\n";
                    sMessage += "Select Cancel to return and select another option.";
                    // A true result is taken as OK and moves on. Any other result leaves the
                    // student on the review table with nothing changed.
                    bAnswer = MessageBox.Show(sMessage, "Leave Test", "OkCancel");
                }

                if (bAnswer)
                {
                    // The index moves first, so DoSessionComponent runs the next entry. When that
                    // entry is "End", scoring and closing follow straight away.
                    m_iSessionComponent++;
                    DoSessionComponent();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error leaving test");
            }
        }

        /// <summary>
        /// Runs once a second. m_dtTestLength holds the time left, not a date, so only its hour,
        /// minute and second parts mean anything here. When the timer is off, neither the
        /// countdown, the pacer nor the per-question clock moves.
        /// </summary>
        private void Timer_Tick()
        {
            if (m_bTimerEnabled)
            {
                // For example, 01:00:00 becomes 00:59:59 after one tick. The label below prints
                // only the hour, minute and second parts, each padded to two digits.
                m_dtTestLength = m_dtTestLength.AddSeconds(-1);
                TimerLabel.StringValue = "Time Remaining " + string.Format("{0}:{1}:{2}", m_dtTestLength.Hour.ToString("00"), m_dtTestLength.Minute.ToString("00"), m_dtTestLength.Second.ToString("00"));

                if (m_bPacerEnabled)
                {
                    // Seconds left, rebuilt from the time-of-day parts. For example, 00:45:00
                    // gives 2700.
                    long lTimeRemaining = m_dtTestLength.Hour * 3600 + m_dtTestLength.Minute * 60 + m_dtTestLength.Second;
                    // Questions per second for the whole section. For example, 40 questions in
                    // 3600 seconds gives about 0.0111.
                    double dRate = Convert.ToDouble(m_iTotalQuestions) / m_lTestLengthInSeconds;

                    // This is the question the student should be on by now, counted from 1. With
                    // 40 questions, 3600 seconds and 900 seconds gone, 0.0111 × 900 = 10, so the
                    // label shows 11. It reads 1 at the start and 40 just before the time runs
                    // out.
                    PacerQuestionLabel.StringValue = (1 + System.Math.Floor(dRate * (m_lTestLengthInSeconds - lTimeRemaining))).ToString();
                }

                // The per-question clock only runs while the section timer runs, so a paused test
                // adds no time to any question.
                m_dtQuestionTime = m_dtQuestionTime.AddSeconds(1);
            }

            // Expiry is detected from the label text rather than from m_dtTestLength. The label is
            // hidden when the timer is disabled, so an untimed section never times out here.
            if ((TimerLabel.StringValue.Contains("00:00:00")) && (!TimerLabel.Hidden))
            {
                // Stopped before moving on so the expiry dialog cannot be raised a second time on
                // the next tick. TimeoutNextComponent starts a new timer if one is needed.
                TestTimer.Invalidate();
                TimeoutNextComponent();
            }
        }

        /// <summary>
        /// Reads the first row of t_Options to set the timer, pace setter, test number and selected
        /// test. It then builds the session list and starts the first entry.
        /// </summary>
        private void StartSession()
        {
            try
            {
                // The question area and its navigation are shown before any database work starts.
                // DoSessionComponent and AskQuestion then decide what appears inside it.
                PreviousButton.Hidden = false;
                NextButton.Hidden = false;
                QuestionView.Hidden = false;
                // Determine whether the user has selected a full test, or
                // only one (or some) of the test time

                SqliteDataReader reader;

                // Only the first row of t_Options is used, and every option below is read from
                // that one row.
                reader = m_database.GetReader("SELECT * FROM t_Options");
                reader.Read();

                m_bTimerEnabled = Convert.ToBoolean(reader["EnableTimer"]);
                m_bPacerEnabled = Convert.ToBoolean(reader["EnablePaceSetter"]);

                // The menu items belong to the application delegate, so they are switched here to
                // match the options just read.
                AppDelegate app = (AppDelegate)NSApplication.SharedApplication.Delegate;


                // EndTest passes false to put the menus back once the test closes.
                app.SwitchMenus(true);
                // Pause is offered only when timing is on, and Resume only when it is off. The two
                // menu handlers then swap these states.
                app.PauseTimerMenuItemEnabled(m_bTimerEnabled);
                app.ResumeTimerMenuItemEnabled(!m_bTimerEnabled);
                TimerLabel.Hidden = !m_bTimerEnabled;
                PacerImage.Hidden = !m_bPacerEnabled;
                PacerQuestionLabel.Hidden = !m_bPacerEnabled;
                app.DisablePaceSetterMenuItemEnabled(m_bPacerEnabled);
                app.EnablePaceSetterMenuItemEnabled(!m_bPacerEnabled);

                // Convert.ToInt16 limits the test number to the short range. A larger value
                // throws, and the catch reports it, so the session never starts.
                m_iTestNumber = Convert.ToInt16(reader["TestNumber"]);
                m_sTestSelected = reader["TestSelected"].ToString();

                // The options reader is closed before DoSessionComponent opens its own readers on
                // the same database.
                reader.Close();

                // A complete test runs its sections in order with a break and a closing "End".
                // m_arrSession has 7 entries, which is exactly PCAT's sequence, so a longer
                // sequence would need a bigger array.
                if (m_sTestSelected.Contains("Complete"))
                {
                    if (m_sTestType == "DAT")
                    {
                        m_arrSession[0] = "Natural Science";
                        m_arrSession[1] = "Perceptual Ability";
                        m_arrSession[2] = "Break";
                        m_arrSession[3] = "Reading Comprehension";
                        m_arrSession[4] = "Quantitative Reasoning";
                        m_arrSession[5] = "End";
                    }
                    else if (m_sTestType == "CDAT")
                    {
                        m_arrSession[0] = "Natural Science";
                        m_arrSession[1] = "Perceptual Ability";
                        m_arrSession[2] = "Break";
                        m_arrSession[3] = "Reading Comprehension";
                        m_arrSession[4] = "End";
                    }
                    else if (m_sTestType == "OAT")
                    {
                        m_arrSession[0] = "Natural Science";
                        m_arrSession[1] = "Reading Comprehension";
                        m_arrSession[2] = "Break";
                        m_arrSession[3] = "Physics";
                        m_arrSession[4] = "Quantitative Reasoning";
                        m_arrSession[5] = "End";
                    }
                    else if (m_sTestType == "PCAT")
                    {
                        m_arrSession[0] = "Verbal Ability";
                        m_arrSession[1] = "Biology";
                        m_arrSession[2] = "Reading Comprehension";
                        m_arrSession[3] = "Break";
                        m_arrSession[4] = "Chemistry and Organic Chemistry";
                        m_arrSession[5] = "Essay";
                        m_arrSession[6] = "End";
                    }
                }
                else
                {
                    // One chosen section followed by "End", so DoSessionComponent ends the test
                    // after it.
                    m_arrSession[0] = m_sTestSelected;
                    m_arrSession[1] = "End";
                }

                // The session starts at the first entry. From there, LeaveTest, the Break case and
                // TimeoutNextComponent move the index forward.
                m_iSessionComponent = 0;

                DoSessionComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Runs the session entry at m_iSessionComponent. "Break" shows its message and moves
        /// straight on, "End" scores and closes, and anything else is a section that is loaded and
        /// started at its first row.
        /// </summary>
        private void DoSessionComponent()
        {
            string sMessage;
    
            try
            {
                switch (m_arrSession[m_iSessionComponent])
                {
                    // There is no countdown for the break. The next entry starts as soon as the
                    // dialog is dismissed, which the message itself tells the student.
                    case "Break":
                        // The break text is built from several parts. OAT and PCAT name their own
                        // test, while DAT and CDAT both say "ACTUAL DAT".
                        sMessage = "You now receive an option to take a 15 minute break. ";
                        if ((m_sTestType == "OAT") || (m_sTestType == "PCAT"))
                        {
                            sMessage += "This break IS TIMED on the ACTUAL " + m_sTestType + ". ";
                        }
                        else
                        {
                            sMessage += "This break IS TIMED on the ACTUAL DAT. ";
                        }
                        sMessage += "You should note the stop time and return promptly. ";
                        sMessage += "You may have to sign in/out if you choose to leave. ";
                        sMessage += "Stand up and stretch and/or walk outside and eat a light snack. ";
                        sMessage += "The test WILL resume when you click OK.\n\n";
                        sMessage += "Remember: Clicking OK does NOT start your break. Your break has started.";
                        MessageBox.Show(sMessage, "Break");
                        // The index moves on before the recursive call, so a break is never shown
                        // twice. Every complete sequence ends with "End", so the recursion stops.
                        m_iSessionComponent++;
                        DoSessionComponent();
                        break;
                    case "End":
                        // Scoring runs only after the student dismisses this message, and EndTest
                        // then closes the window and the timer.
                        sMessage = "Thank you for taking a TopScore Pro test.\n";
                        sMessage += "You may now review your scores by selecting Summary of Scores ";
                        sMessage += "from the Reports menu.";
                        MessageBox.Show(sMessage, "Finished");
                        ScoreTest();
                        EndTest();
                        break;
                    // Any entry other than Break and End is a section. Its allotted time is looked
                    // up in lt_Tests by name, and its count, browse, marked and unanswered queries
                    // are built below before its first row is shown.
                    default:
                        // A Specific Test Section has been selected (or is next)
                        // Get the time for this test section
                        m_dtTestLength = Convert.ToDateTime(m_database.GetValue("SELECT TimeAllotted FROM lt_Tests WHERE TestSection='" + EscapeSqlText(m_arrSession[m_iSessionComponent]) + "'"));
                        // For example, 01:30:00 gives 3600 + 1800 = 5400 seconds. The pacer uses
                        // this as the full section length.
                        m_lTestLengthInSeconds = m_dtTestLength.Hour * 60 * 60 + m_dtTestLength.Minute * 60 + m_dtTestLength.Second;

                        #region Build Query
                        // Only Set the questions to be asked for the
                        // Specific test section that has been selected

                        if ((m_arrSession[m_iSessionComponent] == "Natural Science") || (m_arrSession[m_iSessionComponent] == "Chemistry and Organic Chemistry"))
                        {
                            // The combined science section draws on separate TestSection values.
                            // DAT and OAT use Biology, Chemistry and Organic Chemistry; CDAT
                            // leaves out Organic Chemistry; PCAT leaves out Biology.
                            if ((m_sTestType == "DAT") || (m_sTestType == "OAT"))
                            {
                                // This first version of m_sAllQuestionSQL is only used for
                                // counting. It needs no join, and it is replaced by the joined
                                // browsing query once the rows have been counted.
                                m_sAllQuestionSQL = "SELECT * FROM t_Questions " + "WHERE ((t_Questions.TestNumber = " + m_iTestNumber
                                    + " ) And (t_Questions.GeneralTopic <> 'Instructions') And ((t_Questions.TestSection = 'Biology') OR "
                                    + "(t_Questions.TestSection = 'Chemistry') OR (t_Questions.TestSection = 'Organic Chemistry')))  ORDER BY "
                                    + "t_Questions.TestSection, t_Questions.QuestionOrder";
                            }
                            else if (m_sTestType == "CDAT")
                            {
                                m_sAllQuestionSQL = "SELECT * FROM t_Questions " + "WHERE ((t_Questions.TestNumber = " + m_iTestNumber
                                    + " ) And (t_Questions.GeneralTopic <> 'Instructions') And ((t_Questions.TestSection = 'Biology') OR "
                                    + "(t_Questions.TestSection = 'Chemistry')))  ORDER BY "
                                    + "t_Questions.TestSection, t_Questions.QuestionOrder";
                            }
                            else if (m_sTestType == "PCAT")
                            {
                               m_sAllQuestionSQL = "SELECT * FROM t_Questions " + "WHERE ((t_Questions.TestNumber = " + m_iTestNumber
                                    + " ) And (t_Questions.GeneralTopic <> 'Instructions') And ((t_Questions.TestSection = 'Chemistry') OR "
                                    + "(t_Questions.TestSection = 'Organic Chemistry')))  ORDER BY "
                                    + "t_Questions.TestSection, t_Questions.QuestionOrder";
                            }

                            // The counting query leaves out instruction rows, so m_iTotalQuestions
                            // is the "of N" shown to the student and the pacer's total.
                            SqliteDataReader reader = m_database.GetReader(m_sAllQuestionSQL);

                            // The rows are counted by stepping through all of them, so an empty
                            // result leaves the total at 0.
                            m_iTotalQuestions = 0;
                            while (reader.Read())
                            {
                                m_iTotalQuestions++;
                            }
                            reader.Close();

                            if ((m_sTestType == "DAT") || (m_sTestType == "OAT"))
                            {
                                // The browsing query joins st_Questions to get each row's content
                                // and keeps instruction rows so the directions pages are shown in
                                // order. stUniqueID and tUniqueID tell apart the two tables'
                                // UniqueID columns, which is needed for images and for the
                                // updates.
                                m_sAllQuestionSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND ((t_Questions.TestSection = 'Biology') OR (t_Questions.TestSection = 'Chemistry') "
                                    + "OR (t_Questions.TestSection = 'Organic Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                                // The marked and unanswered lists drop instruction rows. Review
                                // Marked and Review Incomplete therefore go only through real
                                // questions.
                                m_sMarkedSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.Marked=1) "
                                    + "AND (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                                    + "AND ((t_Questions.TestSection = 'Biology') OR (t_Questions.TestSection = 'Chemistry') "
                                    + "OR (t_Questions.TestSection = 'Organic Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                                m_sUnansweredSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.Answer='' OR t_Questions.Answer Is Null) "
                                    + "AND (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                                    + "AND ((t_Questions.TestSection = 'Biology') OR (t_Questions.TestSection = 'Chemistry') "
                                    + "OR (t_Questions.TestSection = 'Organic Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";
                            }
                            else if (m_sTestType == "CDAT")
                            {
                                // CDAT builds the same three queries as DAT and OAT, with Organic
                                // Chemistry removed from each section list.
                                m_sAllQuestionSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND ((t_Questions.TestSection = 'Biology') OR (t_Questions.TestSection = 'Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                                m_sMarkedSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.Marked=1) "
                                    + "AND (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                                    + "AND ((t_Questions.TestSection = 'Biology') OR (t_Questions.TestSection = 'Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                                m_sUnansweredSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.Answer='' OR t_Questions.Answer Is Null) "
                                    + "AND (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                                    + "AND ((t_Questions.TestSection = 'Biology') OR (t_Questions.TestSection = 'Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";
                            }
                            else if (m_sTestType == "PCAT")
                            {
                                // PCAT's combined section covers Chemistry and Organic Chemistry
                                // only, matching its counting query above.
                                m_sAllQuestionSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND ((t_Questions.TestSection = 'Chemistry') OR (t_Questions.TestSection = 'Organic Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                                m_sMarkedSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.Marked=1) "
                                    + "AND (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                                    + "AND ((t_Questions.TestSection = 'Chemistry') OR (t_Questions.TestSection = 'Organic Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                                m_sUnansweredSQL = "SELECT st_Questions.*, t_Questions.*, "
                                    + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                    + "FROM t_Questions INNER JOIN st_Questions "
                                    + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                    + "AND t_Questions.TestSection = st_Questions.TestSection "
                                    + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                    + "WHERE (t_Questions.Answer='' OR t_Questions.Answer Is Null) "
                                    + "AND (t_Questions.TestNumber = " + m_iTestNumber + " ) "
                                    + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                                    + "AND ((t_Questions.TestSection = 'Chemistry') OR (t_Questions.TestSection = 'Organic Chemistry')) "
                                    + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";
                            }
                        }
                        else
                        {
                            
                            // A single named section uses its own name in every query. The name is
                            // escaped with EscapeSqlText because it is placed inside quotes.
                            m_sAllQuestionSQL = "SELECT * FROM t_Questions "
                            + "WHERE ((t_Questions.TestNumber = " + m_iTestNumber + " ) "
                            + "And (t_Questions.TestSection = '" + EscapeSqlText(m_arrSession[m_iSessionComponent]) + "') "
                            + "And (t_Questions.GeneralTopic  <> 'Instructions')) "
                            + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                            // Get count of total questions for section
                            SqliteDataReader readerCount = m_database.GetReader(m_sAllQuestionSQL);

                            m_iTotalQuestions = 0;
                            while (readerCount.Read())
                            {
                                m_iTotalQuestions++;
                            }
                            readerCount.Close();

                            // The counting query is replaced by the joined browsing query, which
                            // keeps instruction rows so the directions pages appear in their
                            // QuestionOrder position.
                            m_sAllQuestionSQL = "SELECT st_Questions.*, t_Questions.*, "
                                + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                                + "FROM t_Questions INNER JOIN st_Questions "
                                + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                                + "AND t_Questions.TestSection = st_Questions.TestSection "
                                + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                                + "WHERE (t_Questions.TestNumber = " + m_iTestNumber + ") "
                                + "AND (t_Questions.TestSection = '" + EscapeSqlText(m_arrSession[m_iSessionComponent]) + "') "
                                + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";

                            // The marked and unanswered queries use the same section filter as the
                            // browsing query but drop instruction rows, like the science versions.
                            m_sMarkedSQL = "SELECT st_Questions.*, t_Questions.*, "
                            + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                            + "FROM t_Questions INNER JOIN st_Questions "
                            + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                            + "AND t_Questions.TestSection = st_Questions.TestSection "
                            + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                            + "WHERE (t_Questions.Marked=1) "
                            + "AND (t_Questions.TestNumber = " + m_iTestNumber + ") "
                            + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                            + "AND (t_Questions.TestSection = '" + EscapeSqlText(m_arrSession[m_iSessionComponent]) + "') "
                            + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";
                            
                            m_sUnansweredSQL = "SELECT st_Questions.*, t_Questions.*, "
                            + "st_Questions.UniqueID As stUniqueID, t_Questions.UniqueID As tUniqueID "
                            + "FROM t_Questions INNER JOIN st_Questions "
                            + "ON t_Questions.TestNumber = st_Questions.TestNumber "
                            + "AND t_Questions.TestSection = st_Questions.TestSection "
                            + "AND t_Questions.QuestionNumber = st_Questions.QuestionNumber "
                            + "WHERE (t_Questions.Answer='' OR t_Questions.Answer Is Null) "
                            + "AND (t_Questions.TestNumber = " + m_iTestNumber + ") "
                            + "AND (t_Questions.GeneralTopic <> 'Instructions') "
                            + "AND (t_Questions.TestSection = '" + EscapeSqlText(m_arrSession[m_iSessionComponent]) + "') "
                            + "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";
                            
                        }
                        #endregion

                        // m_iRecordCounter is the number of rows read. Previous and Go To use it
                        // to rebuild the position, so it is reset whenever a new reader is opened.
                        m_Reader = m_database.GetReader(m_sAllQuestionSQL);
                        m_iRecordCounter = 0;
                        // Navigation starts on the full list. The review buttons later swap in the
                        // marked or unanswered query.
                        m_sQuestionSQL = m_sAllQuestionSQL;
                        // This reads and shows the first row. If the section has no rows, the read
                        // fails and the review table opens straight away.
                        GoToNextQuestion();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Writes one t_Scores row for each entry in the section list, all with the same timestamp.
        /// It runs only when the session reaches "End". Ending a session from the menu leaves the
        /// answers unscored.
        /// </summary>
        private void ScoreTest()
        {
            try
            {
                // The connection is closed and a new CDatabase is opened before scoring starts, so
                // none of the question readers opened earlier are still tied to it.
                m_database.Connection.Close();

                m_database = null;
                m_database = new CDatabase();

                string[] sSectionArray = new string[8];
                int iCount = 0;
                int iAveragedSections = 0;

                string sSQL;
                string sTimeStamp;

                // The timestamp uses a 12-hour clock with AM/PM and no seconds. Two scorings
                // within the same minute get the same TimeStamp.
                sTimeStamp = DateTime.Now.ToString("yyyy-MM-dd hh:mm tt");
                // The per-section variables start at 0. Each one is set once, when the loop
                // reaches that section's entry, and is read again only by the Academic Average
                // entry.
                int iRawScore = 0;
                int iTotal = 0;
                int iWrong = 0;
                int iStandardScore = 0;
                int iBiologyStandardScore = 0;
                int iBiologyRawScore = 0;
                int iBiologyWrong = 0;
                int iChemistryWrong = 0;
                int iChemistryStandardScore = 0;
                int iChemistryRawScore = 0;
                int iOrganicChemistryStandardScore = 0;
                int iOrganicChemistryRawScore = 0;
                int iOrgChemWrong = 0;
                int iReadCompStandardScore = 0;
                int iReadCompRawScore = 0;
                int iReadCompWrong = 0;
                int iQuantStandardScore = 0;
                int iQuantRawScore = 0;
                int iQuantWrong = 0;
                int iPercepStandardScore = 0;
                int iPercepRawScore = 0;
                int iPercepWrong = 0;
                int iPhysicsStandardScore = 0;
                int iPhysicsRawScore = 0;
                int iPhysicsWrong = 0;
                int iVerbalStandardScore = 0;
                int iVerbalRawScore = 0;
                int iVerbalWrong = 0;
                int iAcademicAverage = 0;
                string sPercent = string.Empty;

                // m_Reader is reused below for each section's rows, so the question reader is
                // closed first.
                m_Reader.Close();

                // ScoreTest uses the same Complete check as StartSession, so the scored list
                // follows the sections that were actually run.
                if (m_sTestSelected.Contains("Complete"))
                {
                    if (m_sTestType == "DAT")
                    {
                        sSectionArray[0] = "Biology";
                        sSectionArray[1] = "Chemistry";
                        sSectionArray[2] = "Organic Chemistry";
                        sSectionArray[3] = "Total Science";
                        sSectionArray[4] = "Perceptual Ability";
                        sSectionArray[5] = "Reading Comprehension";
                        sSectionArray[6] = "Quantitative Reasoning";
                        sSectionArray[7] = "Academic Average";
                        // iCount is how many entries of sSectionArray are scored. The array holds
                        // 8, the most any list uses (DAT and OAT).
                        iCount = 8;
                        // iAveragedSections is the number of standard scores averaged into
                        // Academic Average, and it must match the sections summed at "Academic
                        // Average". DAT sums Biology, Chemistry, Organic Chemistry, Reading
                        // Comprehension and Quantitative Reasoning, which is 5; Perceptual Ability
                        // is scored but not averaged. CDAT gives 3 and OAT and PCAT give 6.
                        iAveragedSections = 5;
                    }
                    else if (m_sTestType == "CDAT")
                    {
                        // CDAT scores Perceptual Ability and Reading Comprehension after its two
                        // sciences. Its Total Science row counts only Biology and Chemistry.
                        sSectionArray[0] = "Biology";
                        sSectionArray[1] = "Chemistry";
                        sSectionArray[2] = "Total Science";
                        sSectionArray[3] = "Perceptual Ability";
                        sSectionArray[4] = "Reading Comprehension";
                        sSectionArray[5] = "Academic Average";
                        iCount = 6;
                        iAveragedSections = 3;
                    }
                    else if (m_sTestType == "OAT")
                    {
                        sSectionArray[0] = "Biology";
                        sSectionArray[1] = "Chemistry";
                        sSectionArray[2] = "Organic Chemistry";
                        sSectionArray[3] = "Total Science";
                        sSectionArray[4] = "Reading Comprehension";
                        sSectionArray[5] = "Physics";
                        sSectionArray[6] = "Quantitative Reasoning";
                        sSectionArray[7] = "Academic Average";
                        iCount = 8;
                        iAveragedSections = 6;
                    }
                    else if (m_sTestType == "PCAT")
                    {
                        // PCAT's list starts with Verbal Ability. Its Academic Average sums the
                        // Verbal, Biology, Chemistry, Organic Chemistry, Reading and Quantitative
                        // variables.
                        sSectionArray[0] = "Verbal Ability";
                        sSectionArray[1] = "Biology";
                        sSectionArray[2] = "Chemistry";
                        sSectionArray[3] = "Organic Chemistry";
                        sSectionArray[4] = "Reading Comprehension";
                        sSectionArray[5] = "Quantitative Reasoning";
                        sSectionArray[6] = "Academic Average";
                        iCount = 7;
                        iAveragedSections = 6;
                    }
                }
                else
                {
                    // A single science section is broken into its parts, followed by a combined
                    // row. Other single sections score only themselves, and there is no Academic
                    // Average.
                    if ((m_sTestSelected == "Natural Science") || (m_sTestSelected == "Chemistry and Organic Chemistry"))
                    {
                        if ((m_sTestType == "DAT") || (m_sTestType == "OAT"))
                        {
                            sSectionArray[0] = "Biology";
                            sSectionArray[1] = "Chemistry";
                            sSectionArray[2] = "Organic Chemistry";
                            sSectionArray[3] = "Total Science";
                            iCount = 4;
                        }
                        else if (m_sTestType == "CDAT")
                        {
                            sSectionArray[0] = "Biology";
                            sSectionArray[1] = "Chemistry";
                            sSectionArray[2] = "Total Science";
                            iCount = 3;
                        }
                        else if (m_sTestType == "PCAT")
                        {
                            // PCAT names its combined row after the section itself instead of
                            // "Total Science". The combined-row check in the loop accepts either
                            // name.
                            sSectionArray[0] = "Chemistry";
                            sSectionArray[1] = "Organic Chemistry";
                            sSectionArray[2] = "Chemistry and Organic Chemistry";
                            iCount = 3;
                        }
                    }
                    else
                    {
                        // A single non-science section scores only itself. iAveragedSections stays
                        // 0, but there is no Academic Average entry, so the division by it is
                        // never reached.
                        sSectionArray[0] = m_sTestSelected;
                        iCount = 1;
                    }
                }

                // The order matters: "Academic Average" is always the last entry, so by the time
                // it is reached every section it sums has already set its variables.
                for (int i = 0; i < iCount; i++)
                {
                    // The combined rows ("Total Science", and PCAT's "Chemistry and Organic
                    // Chemistry") count every question in the science sections. Biology is left
                    // out for PCAT and Organic Chemistry for CDAT.
                    if ((sSectionArray[i] == "Total Science") || (sSectionArray[i] == "Chemistry and Organic Chemistry"))
                    {
                        // For DAT and OAT, this WHERE clause ends up selecting Biology OR
                        // Chemistry OR Organic Chemistry for the test number, with instruction
                        // rows left out.
                        sSQL = "SELECT * FROM t_Questions ";
                        sSQL += "WHERE ((t_Questions.TestNumber = " + m_iTestNumber + " ) ";
                        sSQL += "And (t_Questions.GeneralTopic <> 'Instructions') ";
                        sSQL += "And (";
                        if (m_sTestType != "PCAT")
                        {
                            sSQL += "(t_Questions.TestSection = 'Biology') OR ";
                        }
                        sSQL += "(t_Questions.TestSection = 'Chemistry')";
                        if ((m_sTestType == "DAT") || (m_sTestType == "OAT") || (m_sTestType == "PCAT"))
                        {
                            // This single string closes the OR list and the outer WHERE bracket
                            // together. The CDAT branch closes the same two brackets without
                            // adding a section.
                            sSQL += " OR (t_Questions.TestSection = 'Organic Chemistry'))) ";
                        }
                        else if (m_sTestType == "CDAT")
                        {
                            sSQL += ")) ";
                        }
                        sSQL += "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";
                    }
                    else
                    {
                        // Every other entry counts only its own TestSection, with instruction rows
                        // left out, and is ordered the same way as the question lists.
                        sSQL = "SELECT * FROM t_Questions ";
                        sSQL += "WHERE ((t_Questions.TestNumber = " + m_iTestNumber + " ) ";
                        sSQL += "And (t_Questions.TestSection = '" + EscapeSqlText(sSectionArray[i]) + "') ";
                        sSQL += "And (t_Questions.GeneralTopic  <> 'Instructions')) ";
                        sSQL += "ORDER BY t_Questions.TestSection, t_Questions.QuestionOrder";
                    }


                    // Academic Average has no questions of its own. For that entry, raw, wrong,
                    // total and standard scores are all taken from the earlier sections in the
                    // switch below.
                    if (sSectionArray[i] != "Academic Average")
                    {
                        // m_Reader is reused for scoring. The question reader was closed above,
                        // and this one is closed after each section's rows are counted.
                        m_Reader = m_database.GetReader(sSQL);

                        iRawScore = 0;
                        iTotal = 0;
                        // Each row adds to the total, and a true CorrectlyAnswered adds to the raw
                        // score. For example, 40 rows with 30 correct give iTotal 40 and iRawScore
                        // 30.
                        while (m_Reader.Read())
                        {
                            iTotal++;

                            if (Convert.ToBoolean(m_Reader["CorrectlyAnswered"]) == true)
                            {
                                iRawScore++;
                            }
                        }
                        m_Reader.Close();

                        // The standard score is looked up by section name and raw score. When no
                        // row matches, it is stored as 0. For example, raw 30 in Biology uses the
                        // Biology row whose RawScore is 30.
                        sSQL = "SELECT StandardScore FROM lt_StandardScores WHERE (TestSection='" + EscapeSqlText(sSectionArray[i]) + "' AND RawScore=" + iRawScore + ")";
                        object oStandardScore = m_database.GetValue(sSQL);

                        if (oStandardScore == null)
                        {
                            iStandardScore = 0;
                        }
                        else
                        {
                            iStandardScore = Convert.ToInt16(oStandardScore);
                        }

                        // Questions with no answer count as wrong here, because this is everything
                        // counted minus the correct ones.
                        iWrong = iTotal - iRawScore;
                    }

                    // Each case keeps that section's three values for the later Academic Average
                    // entry. Total Science and PCAT's combined row match no case, so they are
                    // written to t_Scores but never summed.
                    switch(sSectionArray[i])
                    {
                        case "Biology":
                            iBiologyStandardScore = iStandardScore;
                            iBiologyRawScore = iRawScore;
                            iBiologyWrong = iWrong;
                            break;
                        case "Chemistry":
                            iChemistryStandardScore = iStandardScore;
                            iChemistryRawScore = iRawScore;
                            iChemistryWrong = iWrong;
                            break;
                        case "Organic Chemistry":
                            iOrganicChemistryStandardScore = iStandardScore;
                            iOrganicChemistryRawScore = iRawScore;
                            iOrgChemWrong = iWrong;
                            break;
                        case "Reading Comprehension":
                            iReadCompStandardScore = iStandardScore;
                            iReadCompRawScore = iRawScore;
                            iReadCompWrong = iWrong;
                            break;
                        case "Quantitative Reasoning":
                            iQuantStandardScore = iStandardScore;
                            iQuantRawScore = iRawScore;
                            iQuantWrong = iWrong;
                            break;
                        case "Perceptual Ability":
                            iPercepStandardScore = iStandardScore;
                            iPercepRawScore = iRawScore;
                            iPercepWrong = iWrong;
                            break;
                        case "Physics":
                            iPhysicsStandardScore = iStandardScore;
                            iPhysicsRawScore = iRawScore;
                            iPhysicsWrong = iWrong;
                            break;
                        case "Verbal Ability":
                            iVerbalStandardScore = iStandardScore;
                            iVerbalRawScore = iRawScore;
                            iVerbalWrong = iWrong;
                            break;

                        // Calculate the Academic average
                        // Average the standard scores of each section
                        case "Academic Average":
                            // Integer division, so any fraction is dropped. For example, DAT
                            // standard scores 20, 19, 21, 18 and 22 sum to 100, and 100 / 5 gives
                            // 20. Sections the test does not have are still 0 and add nothing.
                            iAcademicAverage = (iBiologyStandardScore + iChemistryStandardScore + iOrganicChemistryStandardScore
                                                + iReadCompStandardScore + iQuantStandardScore + iPhysicsStandardScore + iVerbalStandardScore) / iAveragedSections;

                            // The Academic Average row reports the average as its standard score,
                            // together with the raw and wrong counts summed across the sections.
                            iStandardScore = iAcademicAverage;
                            iRawScore = iBiologyRawScore + iChemistryRawScore + iOrganicChemistryRawScore
                                        + iReadCompRawScore + iQuantRawScore + iPhysicsRawScore + iVerbalRawScore;

                            iWrong = iBiologyWrong + iChemistryWrong + iOrgChemWrong
                                        + iReadCompWrong + iQuantWrong + iPhysicsWrong + iVerbalWrong;
                            // The total is rebuilt from raw plus wrong because the last section's
                            // iTotal is still held in this variable.
                            iTotal = iRawScore + iWrong;
                            break;
                    }
                    // This is double division. 30 correct of 40 gives "75.00%", and a section with
                    // no questions gives a non-numeric result rather than throwing.
                    sPercent = (Convert.ToDouble(iRawScore) / iTotal).ToString("0.00%");

                    sSQL = "INSERT INTO t_Scores (TestNumber, TestSection, TimeStamp, PercentCorrect, StandardScore, RawScore, NumberIncorrect) VALUES (";
                    // sPercent is stored as text with its % sign.
                    sSQL += m_iTestNumber + ", '" + EscapeSqlText(sSectionArray[i]) + "', '" + sTimeStamp + "', '" + sPercent + "', " + iStandardScore + ", " + iRawScore + ", " + iWrong + ")";

                    // Each entry is inserted as soon as it has been scored. If a later entry
                    // fails, the rows already written stay in t_Scores, and the catch shows the
                    // error.
                    m_database.ExecuteSQL(sSQL);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Returns the view to a blank state. Every question, answer and review control is hidden,
        /// and every option cell is disabled, made transparent and turned off. AskQuestion and
        /// EndOfSectionReview then show only what they need.
        /// </summary>
        private void ClearQuestionView()
        {
            try
            {
                ExhibitInstructionsLabel.Hidden = true;
                SectionImageView.Hidden = true;

                TextOptionA.Enabled = false;
                TextOptionB.Enabled = false;
                TextOptionC.Enabled = false;
                TextOptionD.Enabled = false;
                TextOptionE.Enabled = false;

                ImageOptionA.Enabled = false;
                ImageOptionB.Enabled = false;
                ImageOptionC.Enabled = false;
                ImageOptionD.Enabled = false;
                ImageOptionE.Enabled = false;

                TextOptionA.Transparent = true;
                TextOptionB.Transparent = true;
                TextOptionC.Transparent = true;
                TextOptionD.Transparent = true;
                TextOptionE.Transparent = true;

                ImageOptionA.Transparent = true;
                ImageOptionB.Transparent = true;
                ImageOptionC.Transparent = true;
                ImageOptionD.Transparent = true;
                ImageOptionE.Transparent = true;

                QuestionImage.Hidden = true;
                
                QuestionBrowser.Hidden = true;
                
                QuestionImage2.Hidden = true;
                QuestionBrowser2.Hidden = true;

                BrowserAnswerA.Hidden = true;
                ImageAnswerA.Hidden = true;
                
                BrowserAnswerB.Hidden = true;
                ImageAnswerB.Hidden = true;
                
                BrowserAnswerC.Hidden = true;
                ImageAnswerC.Hidden = true;
                
                BrowserAnswerD.Hidden = true;
                ImageAnswerD.Hidden = true;
                
                BrowserAnswerE.Hidden = true;
                ImageAnswerE.Hidden = true;

                ReviewUnansweredButton.Hidden = true;
                ReviewMarkedButton.Hidden = true;
                LeaveTestButton.Hidden = true;
                ReviewTableScrollView.Hidden = true;
                ReviewInstructionsLabel.Hidden = true;

                ReadCompBrowser.Hidden = true;
                ReadCompQuestionBrowser.Hidden = true;
                ReadCompAnswerALabel.Hidden = true;
                ReadCompAnswerBLabel.Hidden = true;
                ReadCompAnswerCLabel.Hidden = true;
                ReadCompAnswerDLabel.Hidden = true;
                ReadCompAnswerELabel.Hidden = true;
                ReadCompOptionA.Enabled = false;
                ReadCompOptionB.Enabled = false;
                ReadCompOptionC.Enabled = false;
                ReadCompOptionD.Enabled = false;
                ReadCompOptionE.Enabled = false;
                ReadCompOptionA.Transparent = true;
                ReadCompOptionB.Transparent = true;
                ReadCompOptionC.Transparent = true;
                ReadCompOptionD.Transparent = true;
                ReadCompOptionE.Transparent = true;

                // The cell states are cleared last, so no selection from the previous item is
                // still on when CheckAnswer reads the options.
                ImageOptionA.State = NSCellStateValue.Off;
                ImageOptionB.State = NSCellStateValue.Off;
                ImageOptionC.State = NSCellStateValue.Off;
                ImageOptionD.State = NSCellStateValue.Off;
                ImageOptionE.State = NSCellStateValue.Off;
                TextOptionA.State = NSCellStateValue.Off;
                TextOptionB.State = NSCellStateValue.Off;
                TextOptionC.State = NSCellStateValue.Off;
                TextOptionD.State = NSCellStateValue.Off;
                TextOptionE.State = NSCellStateValue.Off;
                ReadCompOptionA.State = NSCellStateValue.Off;
                ReadCompOptionB.State = NSCellStateValue.Off;
                ReadCompOptionC.State = NSCellStateValue.Off;
                ReadCompOptionD.State = NSCellStateValue.Off;
                ReadCompOptionE.State = NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Fills the question view for the current row of m_Reader. An exception is shown and the
        /// method still returns true.
        /// </summary>
        private bool AskQuestion()
        {
            bool bFlag = true;

            try
            {
                // Because the view is cleared first, each branch below only has to turn on the
                // controls it actually uses.
                ClearQuestionView();

                // Any solution, periodic table or passage window from the previous question is
                // closed, so none stays open for a different item.
                solutionDialog.Close();
                periodicTable.Close();
                readingComp.Close();

                // The review table hides navigation, so it is shown again for every item that is
                // displayed.
                NextButton.Hidden = false;
                PreviousButton.Hidden = false;
                QuestionView.Hidden = false;


                // Instruction rows show their text, or their image when the text is blank. They
                // have no number or mark button.
                if (m_Reader["GeneralTopic"].ToString() == "Instructions")
                {
                    DirectionsLabel.Hidden = true;

                    string sSql = "Select Question_text FROM st_Questions WHERE UniqueID=" + Convert.ToInt32(m_Reader["stUniqueID"]);

                    if (string.IsNullOrWhiteSpace(m_database.GetValue(sSql).ToString()))
                    {
                        SectionImageView.Image = m_database.GetImage("st_Questions", "Question_OLE_Long", "UniqueID", (Convert.ToInt32(m_Reader["stUniqueID"])));
                        SectionImageView.Hidden = false;
                        SectionImageView.ImageAlignment = NSImageAlignment.TopLeft;
                    }
                    else
                    {
                        // The instruction text is wrapped in a paragraph with a 16 pixel font
                        // before the web view renders it.
                        QuestionBrowser.MainFrame.LoadHtmlString("<p style='font-size:16px'>" + m_database.GetValue(sSql).ToString() + "</p>", null);
                        QuestionBrowser.Hidden = false;
                    }

                    QuestionNumberLabel.Hidden = true;
                    MarkButton.Hidden = true;
                    // The passage view is emptied on an instruction page. The empty-text check
                    // below then loads the new passage when the first reading question follows.
                    ReadCompBrowser.MainFrame.LoadHtmlString(string.Empty, null);
                }
                else
                {
                    SectionImageView.Hidden = true;
                    DirectionsLabel.Hidden = false;

                    // The Marked column sets the label and the button title. MarkButton_Click
                    // later reads the label back to decide which way to toggle.
                    if (Convert.ToBoolean(m_Reader["Marked"]) == true)
                    {
                        MarkedLabel.Hidden = false;
                        MarkButton.Title = "Unmark";
                    }
                    else
                    {
                        MarkedLabel.Hidden = true;
                        MarkButton.Title = "Mark";
                    }
                    MarkButton.Hidden = false;

                    // An Essay item keeps whatever directions text the label already holds.
                    if (m_arrSession[m_iSessionComponent] == "Reading Comprehension")
                    {
                        DirectionsLabel.StringValue = "Directions: Use the scrollbar to review the entire passage.";
                    }
                    else if (m_arrSession[m_iSessionComponent] != "Essay")
                    {
                        DirectionsLabel.StringValue = "Directions: Select the best answer.";
                    }

                    // For example, the tenth question of a 40-question section shows "Question 10
                    // of 40". In Chemistry, for non-PCAT tests, QuestionOrder 50 also shows as 10.
                    QuestionNumberLabel.StringValue = "Question " + GetActualQuestionNumber().ToString() + " of " + m_iTotalQuestions;
                    QuestionNumberLabel.Hidden = false;

                    // The per-question clock starts at zero for each question shown. Only its
                    // hour, minute and second parts are used, so the date part does not matter.
                    m_dtQuestionTime = Convert.ToDateTime("1899/12/30 00:00:00");

                    #region Display the Question
                    // Reading Comprehension uses its own passage view, question view, answer
                    // labels and option cells instead of the shared text and image controls.
                    if (m_arrSession[m_iSessionComponent] == "Reading Comprehension")
                    {
                        ReadCompBrowser.Hidden = false;
                        ReadCompQuestionBrowser.Hidden = false;
                        ReadCompAnswerALabel.Hidden = false;
                        ReadCompAnswerBLabel.Hidden = false;
                        ReadCompAnswerCLabel.Hidden = false;
                        ReadCompAnswerDLabel.Hidden = false;
                        ReadCompAnswerELabel.Hidden = false;
                        ReadCompOptionA.Enabled = true;
                        ReadCompOptionA.Transparent = false;
                        ReadCompOptionB.Enabled = true;
                        ReadCompOptionB.Transparent = false;
                        ReadCompOptionC.Enabled = true;
                        ReadCompOptionC.Transparent = false;
                        ReadCompOptionD.Enabled = true;
                        ReadCompOptionD.Transparent = false;
                        ReadCompOptionE.Enabled = true;
                        ReadCompOptionE.Transparent = false;

                        ExhibitInstructionsLabel.StringValue = string.Empty;
                        ExhibitInstructionsLabel.Hidden = true;

                        // The question part is filled only when the row has non-blank
                        // Question_Text. Without it, the options are enabled but no answer is
                        // restored.
                        if ((m_Reader["Question_Text"] != System.DBNull.Value) && (!string.IsNullOrWhiteSpace(m_Reader["Question_Text"].ToString())))
                        {
                            ReadCompQuestionBrowser.Hidden = false;
                            ReadCompQuestionBrowser.MainFrame.LoadHtmlString((m_Reader["Question_Text"].ToString()), null);

                            ReadCompAnswerALabel.StringValue = m_Reader["AnswerA_Text"].ToString();
                            ReadCompAnswerBLabel.StringValue = m_Reader["AnswerB_Text"].ToString();
                            ReadCompAnswerCLabel.StringValue = m_Reader["AnswerC_Text"].ToString();
                            ReadCompAnswerDLabel.StringValue = m_Reader["AnswerD_Text"].ToString();
                            ReadCompAnswerELabel.StringValue = m_Reader["AnswerE_Text"].ToString();

                            // A stored letter is restored as the selected passage option. Any
                            // other value leaves all five cells off.
                            switch (m_Reader["Answer"].ToString())
                            {
                                case "A":
                                    ReadCompOptionA.State = NSCellStateValue.On;
                                    break;
                                case "B":
                                    ReadCompOptionB.State = NSCellStateValue.On;
                                    break;
                                case "C":
                                    ReadCompOptionC.State = NSCellStateValue.On;
                                    break;
                                case "D":
                                    ReadCompOptionD.State = NSCellStateValue.On;
                                    break;
                                case "E":
                                    ReadCompOptionE.State = NSCellStateValue.On;
                                    break;
                                default:
                                    ReadCompOptionA.State = NSCellStateValue.Off;
                                    ReadCompOptionB.State = NSCellStateValue.Off;
                                    ReadCompOptionC.State = NSCellStateValue.Off;
                                    ReadCompOptionD.State = NSCellStateValue.Off;
                                    ReadCompOptionE.State = NSCellStateValue.Off;
                                    break;
                            }

                            // The passage is loaded only when the view is empty, so moving between
                            // questions on the same passage keeps the student's scroll position.
                            if (string.IsNullOrWhiteSpace(ReadCompBrowser.MainFrameDocument.TextContent))
                            {
                                ReadCompBrowser.MainFrame.LoadHtmlString(m_database.GetValue("Select ReaComPasRTF FROM lt_ReadingPassages WHERE PassageID = " + Convert.ToInt16(m_Reader["PassageID"])).ToString(), null);
                            }
                        }
                    }
                    else
                    {
                        // A row with both text and an image shows them together in the second pair
                        // of views. Otherwise it shows text alone, then image alone.
                        if ((!string.IsNullOrWhiteSpace((m_Reader["Question_Text"].ToString()))) && (m_Reader["Question_OLE_Long"] != System.DBNull.Value))
                        {
                            QuestionBrowser2.Hidden = false;
                            QuestionBrowser2.MainFrame.LoadHtmlString(m_Reader["Question_Text"].ToString(), null);

                            QuestionImage2.Image = m_database.GetImage("st_Questions", "Question_OLE_Long", "UniqueID", (Convert.ToInt32(m_Reader["stUniqueID"])));
                            QuestionImage2.Hidden = false;
                        }
                        else if ((m_Reader["Question_Text"] != System.DBNull.Value) && (!string.IsNullOrWhiteSpace(m_Reader["Question_Text"].ToString())))
                        {
                            QuestionBrowser.Hidden = false;
                            QuestionBrowser.MainFrame.LoadHtmlString(m_Reader["Question_Text"].ToString(), null);
                        }
                        else if (m_Reader["Question_OLE_Long"] != System.DBNull.Value)
                        {
                            QuestionImage.Image = m_database.GetImage("st_Questions", "Question_OLE_Long", "UniqueID", (Convert.ToInt32(m_Reader["stUniqueID"])));                           
                            QuestionImage.Hidden = false;
                        }

                        #region AnswerA
                        // A text answer uses the browser and the text option cell. Only when the
                        // text is blank does the image column decide whether the image option is
                        // offered.
                        if (!string.IsNullOrWhiteSpace(m_Reader["AnswerA_text"].ToString()))
                        {
                            // When the option text is only its own letter, the browser is left
                            // blank and the option cell still shows. This way a lone letter is not
                            // repeated beside its button.
                            if (m_Reader["AnswerA_Text"].ToString() != "A")
                            {
                                BrowserAnswerA.MainFrame.LoadHtmlString(m_Reader["AnswerA_Text"].ToString(), null);
                            }
                            else
                            {
                                BrowserAnswerA.MainFrame.LoadHtmlString(string.Empty, null);
                            }

                            BrowserAnswerA.Hidden = false;
                            TextOptionA.Enabled = true;
                            TextOptionA.Transparent = false;
                        }
                        else if (m_Reader["AnswerA_OLE"] != System.DBNull.Value)
                        {
                            // An answer with an image and no text uses the image option group
                            // instead, so each letter is enabled in only one of the two groups.
                            ImageAnswerA.Image = m_database.GetImage("st_Questions", "AnswerA_OLE", "UniqueID", (Convert.ToInt16(m_Reader["stUniqueID"])));
                            ImageAnswerA.Hidden = false;
                            ImageOptionA.Enabled = true;
                            ImageOptionA.Transparent = false;
                        }
                        #endregion

                        #region AnswerB
                        // Letters B to E repeat the same choice between text and image as letter
                        // A.
                        if (!string.IsNullOrWhiteSpace(m_Reader["AnswerB_text"].ToString()))
                        {
                            if (m_Reader["AnswerB_Text"].ToString() != "B")
                            {
                                BrowserAnswerB.MainFrame.LoadHtmlString(m_Reader["AnswerB_Text"].ToString(), null);
                            }
                            else
                            {
                                BrowserAnswerB.MainFrame.LoadHtmlString(string.Empty, null);
                            }

                            BrowserAnswerB.Hidden = false;
                            TextOptionB.Enabled = true;
                            TextOptionB.Transparent = false;
                        }
                        else if (m_Reader["AnswerB_OLE"] != System.DBNull.Value)
                        {
                            ImageAnswerB.Image = m_database.GetImage("st_Questions", "AnswerB_OLE", "UniqueID", (Convert.ToInt16(m_Reader["stUniqueID"])));
                            ImageAnswerB.Hidden = false;
                            ImageOptionB.Enabled = true;
                            ImageOptionB.Transparent = false;
                        }
                        #endregion

                        #region AnswerC
                        if (!string.IsNullOrWhiteSpace(m_Reader["AnswerC_text"].ToString()))
                        {
                            if (m_Reader["AnswerC_Text"].ToString() != "C")
                            {
                                BrowserAnswerC.MainFrame.LoadHtmlString(m_Reader["AnswerC_Text"].ToString(), null);
                            }
                            else
                            {
                                BrowserAnswerC.MainFrame.LoadHtmlString(string.Empty, null);
                            }

                            BrowserAnswerC.Hidden = false;
                            TextOptionC.Enabled = true;
                            TextOptionC.Transparent = false;
                        }
                        else if (m_Reader["AnswerC_OLE"] != System.DBNull.Value)
                        {
                            ImageAnswerC.Image = m_database.GetImage("st_Questions", "AnswerC_OLE", "UniqueID", (Convert.ToInt16(m_Reader["stUniqueID"])));
                            ImageAnswerC.Hidden = false;
                            ImageOptionC.Enabled = true;
                            ImageOptionC.Transparent = false;
                        }
                        #endregion

                        #region AnswerD
                        if (!string.IsNullOrWhiteSpace(m_Reader["AnswerD_text"].ToString()))
                        {
                            if (m_Reader["AnswerD_Text"].ToString() != "D")
                            {
                                BrowserAnswerD.MainFrame.LoadHtmlString(m_Reader["AnswerD_Text"].ToString(), null);
                            }
                            else
                            {
                                BrowserAnswerD.MainFrame.LoadHtmlString(string.Empty, null);
                            }

                            BrowserAnswerD.Hidden = false;
                            TextOptionD.Enabled = true;
                            TextOptionD.Transparent = false;
                        }
                        else if (m_Reader["AnswerD_OLE"] != System.DBNull.Value)
                        {
                            ImageAnswerD.Image = m_database.GetImage("st_Questions", "AnswerD_OLE", "UniqueID", (Convert.ToInt16(m_Reader["stUniqueID"])));
                            ImageAnswerD.Hidden = false;
                            ImageOptionD.Enabled = true;
                            ImageOptionD.Transparent = false;
                        }
                        #endregion

                        #region AnswerE
                        if (!string.IsNullOrWhiteSpace(m_Reader["AnswerE_text"].ToString()))
                        {
                            if (m_Reader["AnswerE_Text"].ToString() != "E")
                            {
                                BrowserAnswerE.MainFrame.LoadHtmlString(m_Reader["AnswerE_Text"].ToString(), null);
                            }
                            else
                            {
                                BrowserAnswerE.MainFrame.LoadHtmlString(string.Empty, null);
                            }

                            BrowserAnswerE.Hidden = false;
                            TextOptionE.Enabled = true;
                            TextOptionE.Transparent = false;
                        }
                        else if (m_Reader["AnswerE_OLE"] != System.DBNull.Value)
                        {
                            ImageAnswerE.Image = m_database.GetImage("st_Questions", "AnswerE_OLE", "UniqueID", (Convert.ToInt16(m_Reader["stUniqueID"])));
                            ImageAnswerE.Hidden = false;
                            ImageOptionE.Enabled = true;
                            ImageOptionE.Transparent = false;
                        }
                        #endregion

                        // A saved answer is restored on whichever option group was enabled for
                        // that letter. Text options take priority because they are checked first.
                        switch (m_Reader["Answer"].ToString())
                        {
                            case "A":
                                if (TextOptionA.Enabled)
                                {
                                    TextOptionA.State = NSCellStateValue.On;
                                }
                                else
                                {
                                    ImageOptionA.State = NSCellStateValue.On;
                                }
                                break;
                            case "B":
                                if (TextOptionB.Enabled)
                                {
                                    TextOptionB.State = NSCellStateValue.On;
                                }
                                else
                                {
                                    ImageOptionB.State = NSCellStateValue.On;
                                }
                                break;
                            case "C":
                                if (TextOptionC.Enabled)
                                {
                                    TextOptionC.State = NSCellStateValue.On;
                                }
                                else
                                {
                                    ImageOptionC.State = NSCellStateValue.On;
                                }
                                break;
                            case "D":
                                if (TextOptionD.Enabled)
                                {
                                    TextOptionD.State = NSCellStateValue.On;
                                }
                                else
                                {
                                    ImageOptionD.State = NSCellStateValue.On;
                                }
                                break;
                            case "E":
                                if (TextOptionE.Enabled)
                                {
                                    TextOptionE.State = NSCellStateValue.On;
                                }
                                else
                                {
                                    ImageOptionE.State = NSCellStateValue.On;
                                }
                                break;
                            default:
                                TextOptionA.State = NSCellStateValue.Off;
                                TextOptionB.State = NSCellStateValue.Off;
                                TextOptionC.State = NSCellStateValue.Off;
                                TextOptionD.State = NSCellStateValue.Off;
                                TextOptionE.State = NSCellStateValue.Off;
                                ImageOptionA.State = NSCellStateValue.Off;
                                ImageOptionB.State = NSCellStateValue.Off;
                                ImageOptionC.State = NSCellStateValue.Off;
                                ImageOptionD.State = NSCellStateValue.Off;
                                ImageOptionE.State = NSCellStateValue.Off;
                                break;
                        }
                    }

                    #endregion
                }

                #region Exhibit Button
                // ExhibitControl 2 offers the periodic table and 3 offers the reading passage.
                // Otherwise Quantitative Reasoning questions get a calculator button.
                switch (Convert.ToInt16(m_Reader["ExhibitControl"]))
                {
                    // The periodic-table hint goes into the exhibit label. ExhibitButton_Click
                    // reads ExhibitControl again to pick which window to open.
                    case 2:
                        ExhibitButton.Title = "Exhibit";
                        ExhibitButton.Hidden = false;
                        ExhibitInstructionsLabel.Hidden = false;
                        ExhibitInstructionsLabel.StringValue = "(Click on the EXHIBIT button to view the Periodic Table of Elements)";
                        break;
                    // The passage exhibit shows the label with whatever text it holds. On reading
                    // questions, the branch above has already emptied it.
                    case 3:
                        ExhibitButton.Title = "Exhibit";
                        ExhibitButton.Hidden = false;
                        if (m_Reader["GeneralTopic"].ToString() != "Instructions")
                        {
                            ExhibitInstructionsLabel.Hidden = false;
                        }
                        break;
                    default:
                        if ((m_arrSession[m_iSessionComponent] == "Quantitative Reasoning") &&
                            (m_Reader["GeneralTopic"].ToString() != "Instructions"))
                        {
                            // This title is what ExhibitButton_Click checks to launch the
                            // calculator instead of an exhibit.
                            ExhibitButton.Title = "Calculator";
                            ExhibitButton.Hidden = false;
                        }
                        else
                        {
                            ExhibitButton.Hidden = true;
                            ExhibitInstructionsLabel.Hidden = true;
                        }
                        break;
                }
                #endregion Exhibit Button

                #region Solution Button
                // A null SolutionControl hides the solution button, the same as false.
                if (m_Reader["SolutionControl"] != System.DBNull.Value)
                {
                    // Convert.ToBoolean accepts the numeric or boolean value stored in
                    // SolutionControl. A non-null false hides the button, like a null does.
                    if (Convert.ToBoolean(m_Reader["SolutionControl"]))
                    {
                        SolutionButton.Hidden = false;
                    }
                    else
                    {
                        SolutionButton.Hidden = true;
                    }
                }
                else
                {
                    SolutionButton.Hidden = true;
                }
                #endregion Solution Button
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }

            return bFlag;
        }

        /// <summary>
        /// Shows the review table for the current section and counts unanswered and marked
        /// questions. These counts also set the warning in LeaveTest.
        /// </summary>
        private void EndOfSectionReview()
        {
            try
            {
                ClearQuestionView();

                // Review mode shows the table and the Leave button and hides every control used
                // for answering, including Previous and Next.
                ReviewTableScrollView.Hidden = false;
                ReviewInstructionsLabel.Hidden = false;
                LeaveTestButton.Hidden = false;
                ExhibitButton.Hidden = true;
                SolutionButton.Hidden = true;
                DirectionsLabel.Hidden = true;
                QuestionNumberLabel.Hidden = true;
                MarkButton.Hidden = true;
                PreviousButton.Hidden = true;
                NextButton.Hidden = true;
                MarkedLabel.Hidden = true;
                ReviewButton.Hidden = true;

                // This is to reset the recordset
                m_Reader.Close();
                m_Reader = m_database.GetReader(m_sAllQuestionSQL);

                ReviewUnansweredButton.Hidden = true;
                ReviewMarkedButton.Hidden = true;
                m_iMarked = 0;
                m_iUnanswered = 0;

                int iTotal = 0;

                // The counts come from the full list with instruction rows skipped, so they agree
                // with the marked and unanswered queries the review buttons open.
                while (m_Reader.Read())
                {
                    if (m_Reader["GeneralTopic"].ToString() != "Instructions")
                    {
                        iTotal++;

                        // A value that is empty or null counts as unanswered. This matches the
                        // unanswered query, which checks both.
                        if (string.IsNullOrEmpty(m_Reader["Answer"].ToString()))
                        {
                            m_iUnanswered++;
                        }
                        if (Convert.ToBoolean(m_Reader["Marked"]))
                        {
                            m_iMarked++;
                        }
                    }
                }
                m_Reader.Close();
                // The reader is opened again because the counting loop used it up. The table's
                // data source is given this fresh reader along with the row count.
                m_Reader = m_database.GetReader(m_sAllQuestionSQL);

                ReviewTableView.DataSource = null;
                // The table's data source is given the new reader and the number of
                // non-instruction rows.
                ReviewTableView.DataSource = new ReviewViewDataSource(m_Reader, iTotal);


                if (m_iMarked > 0)
                {
                    // For example, 3 marked questions give "Review Marked" with "(3 Items)" on the
                    // next line, and 1 gives "(1 Item)".
                    ReviewMarkedButton.Title = "Review Marked \n(" + m_iMarked.ToString();
                    if (m_iMarked > 1)
                    {
                        ReviewMarkedButton.Title += " Items)";
                    }
                    else
                    {
                        ReviewMarkedButton.Title += " Item)";
                    }

                    ReviewMarkedButton.Hidden = false;
                }

                if (m_iUnanswered > 0)
                {
                    ReviewUnansweredButton.Title = "Review Incomplete \n(" + m_iUnanswered.ToString();
                    if (m_iUnanswered > 1)
                    {
                        ReviewUnansweredButton.Title += " Items)";
                    }
                    else
                    {
                        ReviewUnansweredButton.Title += " Item)";
                    }

                    ReviewUnansweredButton.Hidden = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Public; it only wraps StartSession in a catch of its own, so any error shows a message
        /// and does not leave this method.
        /// </summary>
        public void StartTest()
        {
            try
            {
                StartSession();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Stops the timer, restores the menus and closes the window. It does not score, so results
        /// are saved only when the session reaches "End".
        /// </summary>
        private void EndTest()
        {
            try
            {
                // The timer is invalidated first, so no tick can run against a window that is
                // closing.
                TestTimer.Invalidate();

                AppDelegate app = (AppDelegate)NSApplication.SharedApplication.Delegate;
                app.SwitchMenus(false);                
                QuestionView.Hidden = true;
                // After Close and Dispose this controller has finished its work, and nothing
                // should touch its outlets or readers again.
                Close();
                this.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Opens Calculator, waits half a second so it can come to the front, and then sends
        /// Command-1 to it through System Events.
        /// </summary>
        private void LaunchCalculator()
        {
            try
            {
                Process proc = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "/Applications/Calculator.app";
                proc.StartInfo = startInfo;
                proc.Start();
                // The method waits for Calculator to start, then pauses half a second before
                // sending the keystroke.
                proc.WaitForInputIdle();

                NSThread.SleepFor(0.5);

                Process procCalc = new Process();
                ProcessStartInfo startCalc = new ProcessStartInfo();
                startCalc.WindowStyle = ProcessWindowStyle.Hidden;
                startCalc.FileName = "/usr/bin/osascript";
                // The AppleScript asks System Events to press Command-1 in whatever application is
                // in front at that moment.
                startCalc.Arguments = "-e 'tell application \"System Events\" to keystroke \"1\" using command down'\n";
                procCalc.StartInfo = startCalc;
                procCalc.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        // Invoked when the user selects "Page Setup" from the File menu
        private void pageSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void printToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Called only after Timer_Tick has invalidated TestTimer. It moves to the next session
        /// component and then, while the session goes on, schedules a fresh timer, because an
        /// invalidated NSTimer cannot be restarted.
        /// </summary>
        private void TimeoutNextComponent()
        {
            try
            {
                MessageBox.Show("The time limit for this examination has expired.", "Out of Time");

                m_iSessionComponent++;
                // If the next entry is "End", DoSessionComponent scores the test and closes the
                // window before the check below is made.
                DoSessionComponent();

                // The new timer is created only when timing is on and the session goes on. For an
                // untimed test, or once "End" has closed the window, the old timer stays
                // invalidated.
                if (m_bTimerEnabled && (m_arrSession[m_iSessionComponent] != "End"))
                {
                    TestTimer = NSTimer.CreateRepeatingScheduledTimer(1, () => Timer_Tick());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void ExhibitButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The title AskQuestion set decides the action, so the calculator is offered only
                // where AskQuestion put it.
                if (ExhibitButton.Title == "Calculator")
                {
                    LaunchCalculator();
                }
                else
                {
                    if (Convert.ToInt16(m_Reader["ExhibitControl"]) == 2)
                    {
                        periodicTable.Window.MakeKeyAndOrderFront(this);
                    }
                    else if (Convert.ToInt16(m_Reader["ExhibitControl"]) == 3)
                    {
                        // The passage is read from lt_ReadingPassages by the row's PassageID each
                        // time the exhibit is opened, and is passed to the passage window as text.
                        readingComp.SetPassage(m_database.GetValue("Select ReaComPasRTF FROM lt_ReadingPassages WHERE PassageID = " + Convert.ToInt16(m_Reader["PassageID"])).ToString());
                        readingComp.Window.MakeKeyAndOrderFront(this);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }

        }

        /// <summary>
        /// Only the pacer's views and menu items change. m_bPacerEnabled keeps the value read from
        /// the options, so Timer_Tick goes on updating the hidden label.
        /// </summary>
        public void DisablePaceSetterToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                AppDelegate app = (AppDelegate)NSApplication.SharedApplication.Delegate;

                PacerImage.Hidden = true;
                PacerQuestionLabel.Hidden = true;
                app.DisablePaceSetterMenuItemEnabled(false);
                app.EnablePaceSetterMenuItemEnabled(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// This shows the pacer views even when the options had the pace setter off. In that case
        /// Timer_Tick does not update the label, so it keeps its last text.
        /// </summary>
        public void EnablePaceSetterToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                AppDelegate app = (AppDelegate)NSApplication.SharedApplication.Delegate;

                PacerImage.Hidden = false;
                PacerQuestionLabel.Hidden = false;
                app.DisablePaceSetterMenuItemEnabled(true);
                app.EnablePaceSetterMenuItemEnabled(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The time is saved before the answer, and both are saved before the reader moves,
                // because each writes to the row m_Reader is currently on.
                UpdateQuestionTime();
                
                CheckAnswer();

                GoToNextQuestion();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Moves the reader forward one row. A row that is read is counted and shown, and the end
        /// of the list opens the review table instead. The same method starts each section and each
        /// review list.
        /// </summary>
        private void GoToNextQuestion()
        {
                if (m_Reader.Read())
                {
                    m_iRecordCounter++;
                    AskQuestion();
                }
                else
                {
                    EndOfSectionReview();
                }
        }

        /// <summary>
        /// Adds the time spent on the current question to the TimeToAnswer already stored, so going
        /// back to a question adds to its total instead of replacing it. For example, a stored
        /// 00:01:10 plus 00:00:25 on this visit saves 00:01:35.
        /// </summary>
        private void UpdateQuestionTime()
        {
            try
            {
                // Instruction pages collect no time.
                if (m_Reader["GeneralTopic"].ToString() != "Instructions")
                {
                    if (m_bTimerEnabled)
                    {
                        // While the review table is shown, the reader's position does not mean a
                        // question is on screen, so no time is written.
                        if (ReviewTableScrollView.Hidden)
                        {
                            // TimeToAnswer must parse as a date and time. Its time-of-day parts
                            // hold the running total for the question.
                            DateTime dtTime = Convert.ToDateTime(m_Reader["TimeToAnswer"]);
                            dtTime = dtTime.AddHours(m_dtQuestionTime.Hour);
                            dtTime = dtTime.AddMinutes(m_dtQuestionTime.Minute);
                            dtTime = dtTime.AddSeconds(m_dtQuestionTime.Second);

                            // The time is written in 24-hour form so that Convert.ToDateTime reads
                            // it back the same way the next time it is added to.
                            m_database.ExecuteSQL("UPDATE t_Questions SET TimeToAnswer='" + dtTime.ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE UniqueID=" + m_Reader["tUniqueID"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Works out the letter chosen from the text, image and reading-comprehension option groups
        /// and stores it. It returns 1 for a correct answer, 0 for a wrong one (also 0 when an
        /// exception is caught), and 2 when nothing is selected. The solution dialog receives this
        /// code.
        /// </summary>
        private int CheckAnswer()
        {
            try
            {
                // A space means that no letter has been chosen.
                char cAnswer = ' ';
                bool bCorrectlyAnswered = false;

                // The reading-comprehension options count only inside a Reading Comprehension
                // section, so a selection left over in those cells cannot be read as an answer
                // elsewhere.
                if ((TextOptionA.State == NSCellStateValue.On) ||
                    (ImageOptionA.State == NSCellStateValue.On) ||
                    ((m_arrSession[m_iSessionComponent] == "Reading Comprehension") && (ReadCompOptionA.State == NSCellStateValue.On)))
                {
                    // The letters are tried in order from A to E, so if more than one group had a
                    // cell on, the earliest letter would be used.
                    cAnswer = 'A';
                }
                else if ((TextOptionB.State == NSCellStateValue.On) ||
                    (ImageOptionB.State == NSCellStateValue.On) ||
                    ((m_arrSession[m_iSessionComponent] == "Reading Comprehension") && (ReadCompOptionB.State == NSCellStateValue.On)))
                {
                    cAnswer = 'B';
                }
                else if ((TextOptionC.State == NSCellStateValue.On) ||
                    (ImageOptionC.State == NSCellStateValue.On) ||
                    ((m_arrSession[m_iSessionComponent] == "Reading Comprehension") && (ReadCompOptionC.State == NSCellStateValue.On)))
                {
                    cAnswer = 'C';
                }
                else if ((TextOptionD.State == NSCellStateValue.On) ||
                    (ImageOptionD.State == NSCellStateValue.On) ||
                    ((m_arrSession[m_iSessionComponent] == "Reading Comprehension") && (ReadCompOptionD.State == NSCellStateValue.On)))
                {
                    cAnswer = 'D';
                }
                else if ((TextOptionE.State == NSCellStateValue.On) ||
                    (ImageOptionE.State == NSCellStateValue.On) ||
                    ((m_arrSession[m_iSessionComponent] == "Reading Comprehension") && (ReadCompOptionE.State == NSCellStateValue.On)))
                {
                    cAnswer = 'E';
                }


                // Essay items have no letter to check. They are stored as answered and correct
                // whether or not an option is selected, so they always add to the raw score.
                if (m_Reader["CorrectAnswer"].ToString() == "Essay")
                {
                    m_database.ExecuteSQL("UPDATE t_Questions SET Answer='Essay', CorrectlyAnswered=1 WHERE UniqueID=" + m_Reader["tUniqueID"]);
                }

                // With no selection nothing is written, so an earlier stored answer stays. Moving
                // through a question without choosing does not clear it.
                if (cAnswer != ' ')
                {
                    // The answer is saved only when the question has a CorrectAnswer. Without one
                    // the selection is dropped, but the method still returns 0 or 1.
                    if (m_Reader["CorrectAnswer"] != System.DBNull.Value)
                    {
                        // Convert.ToChar needs a one-character value. A longer CorrectAnswer
                        // throws, and the catch returns 0 without saving anything.
                        if (Convert.ToChar(m_Reader["CorrectAnswer"]) == cAnswer)
                        {
                            bCorrectlyAnswered = true;
                        }

                        m_database.ExecuteSQL("UPDATE t_Questions SET Answer='" + cAnswer + "', CorrectlyAnswered=" + (bCorrectlyAnswered ? 1 : 0) + " WHERE UniqueID=" + m_Reader["tUniqueID"]);
                    }

                    // True converts to 1 and false to 0, which is the result code the solution
                    // dialog receives.
                    return Convert.ToInt16(bCorrectlyAnswered);
                }
                else
                {
                    return 2;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
                return 0;
            }
        }

        /// <summary>
        /// The marked state is toggled from the label's visibility, not from the database, so the
        /// label must match the row as AskQuestion left it.
        /// </summary>
        private void MarkButton_Click(object sender, EventArgs e)
        {
            try
            {
                string sSQL = string.Empty;

                if (!MarkedLabel.Hidden)
                {
                    // The flag is written to t_Questions by tUniqueID. The marked list reflects it
                    // the next time its query is opened.
                    sSQL = "UPDATE t_Questions SET Marked=0 WHERE UniqueID=" + m_Reader["tUniqueID"];
                    MarkedLabel.Hidden = true;
                    MarkButton.Title = "Mark";
                }
                else
                {
                    sSQL = "UPDATE t_Questions SET Marked=1 WHERE UniqueID=" + m_Reader["tUniqueID"];
                    MarkedLabel.Hidden = false;
                    MarkButton.Title = "Unmark";
                }
                m_database.ExecuteSQL(sSQL);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Previous cannot step the reader back. It reopens the same query and reads forward to the
        /// row just before the current one. For example, on the fifth row of a list that has not
        /// changed it reads 4 rows and lands on the fourth.
        /// </summary>
        private void PreviousButton_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateQuestionTime();
                CheckAnswer();

                // A review list drops a question once it is answered or unmarked, so the rows still
                // before the current one in the list's order (TestSection, then QuestionOrder) are
                // counted anew rather than taken from m_iRecordCounter.
                string sSection = m_Reader["TestSection"].ToString();
                int iOrder = Convert.ToInt32(m_Reader["QuestionOrder"]);
                int iRowsBefore = 0;
                SqliteDataReader reader = m_database.GetReader(m_sQuestionSQL);
                // Rows are compared in the list's order, using ordinal comparison for TestSection
                // and then QuestionOrder. For example, on Chemistry order 45 in a combined science
                // list, every Biology row and every Chemistry row with order below 45 is counted.
                while (reader.Read() && ((string.CompareOrdinal(reader["TestSection"].ToString(), sSection) < 0) ||
                    ((reader["TestSection"].ToString() == sSection) && (Convert.ToInt32(reader["QuestionOrder"]) < iOrder))))
                {
                    iRowsBefore++;
                }
                reader.Close();

                // On the first row there is nothing before it, so only the answer and time are
                // saved.
                if (iRowsBefore > 0)
                {
                    UpdateQuestionTime();
                    CheckAnswer();

                    m_Reader.Close();
                    m_Reader = m_database.GetReader(m_sQuestionSQL);
                    
                    m_iRecordCounter = iRowsBefore;
                    // Reading this many rows leaves the reader on the row just before the one the
                    // student left.
                    for (int i = 0; i < m_iRecordCounter; i++)
                    {
                        m_Reader.Read();
                    }

                    AskQuestion();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error in PreviousButton_Click");
            }
        }

        /// <summary>
        /// NSTimer has no pause. Pausing invalidates the timer, so the countdown and the
        /// per-question clock simply stop counting. Resume schedules a new one.
        /// </summary>
        public void PauseTimerToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                AppDelegate app = (AppDelegate)NSApplication.SharedApplication.Delegate;

                // Invalidating the timer stops the countdown, the pacer and the per-question clock
                // together.
                TestTimer.Invalidate();
                
                PacerImage.Hidden = true;
                PacerQuestionLabel.Hidden = true;

                app.ResumeTimerMenuItemEnabled(true);
                app.PauseTimerMenuItemEnabled(false);
                // The pace-setter menu item is hidden while the timer is paused, along with the
                // pacer views.
                app.PacerMenuItemHidden(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        public void ResumeTimerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AppDelegate app = (AppDelegate)NSApplication.SharedApplication.Delegate;

                // A new repeating timer continues from the remaining time kept in m_dtTestLength,
                // so the time spent paused is not deducted.
                TestTimer = NSTimer.CreateRepeatingScheduledTimer(1, () => Timer_Tick());

                // The pacer is shown again only if the options enabled it when the session began.
                // The menu items alone do not turn it back on.
                if (m_bPacerEnabled)
                {
                    PacerImage.Hidden = false;
                    PacerQuestionLabel.Hidden = false;
                }

                app.ResumeTimerMenuItemEnabled(false);
                app.PauseTimerMenuItemEnabled(true);
                app.PacerMenuItemHidden(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        public void EndSessionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Going through EndTestQuestion means the student must confirm first. Cancel
                // leaves the test running unchanged.
                EndTestQuestion();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Ending early saves the current question's time and selection, as the warning promises,
        /// and writes no scores.
        /// </summary>
        private bool EndTestQuestion()
        {
            try
            {
                if (MessageBox.Show("WARNING: If you end your test session now, no scores will be calculated for this Test Session.\n\nHowever, your responses to each question will be saved.", "TopScore Pro", "OkCancel"))
                {
                    UpdateQuestionTime();
                    CheckAnswer();
                    EndTest();

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
                return false;
            }
        }

        private void ReviewButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The current question is saved before the table is shown, so EndOfSectionReview
                // counts it with its new answer.
                UpdateQuestionTime();
                CheckAnswer();

                EndOfSectionReview();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// The number entered is checked against the section's question count. Any failure,
        /// including a number that is too large, shows the same message.
        /// </summary>
        public void GoToQuestionLaunchDialog()
        {
            try
            {
                // RunModalForWindow blocks until the dialog ends its modal session. Only then is
                // the number read and the dialog closed.
                NSApplication.SharedApplication.RunModalForWindow(gotoQuestionDialog.Window);
                int iQuestionNumber = gotoQuestionDialog.GetQuestionNumber();

                gotoQuestionDialog.Close();
                Window.OrderFront(this);

                // For example, with 40 questions, entering 41 throws here and shows the message. A
                // number of 0 or below makes no jump and saves nothing.
                if (iQuestionNumber > m_iTotalQuestions)
                {
                    throw new IndexOutOfRangeException();
                }

                // The time and choice on the current question are saved before the jump, as Next
                // and Previous save them.
                if (iQuestionNumber > 0)
                {
                    UpdateQuestionTime();
                    CheckAnswer();
                    GoToQuestionNumber(iQuestionNumber);
                }
            }
            catch
            {
                MessageBox.Show("Invalid question number.", "TopScore Pro");
            }
        }

        /// <summary>
        /// Turns the current row's QuestionOrder into the number the student sees within the
        /// section. When a section's rows follow on from another section's numbering, the offset is
        /// taken away. For example, in a standalone Chemistry section QuestionOrder 41 shows as 1;
        /// in Organic Chemistry, 71 shows as 1 (31 for PCAT). An offset applies only when the
        /// session component itself is named Chemistry or Organic Chemistry.
        /// </summary>
        private int GetActualQuestionNumber()
        {
            int iQuestionNumber = 0;

            try
            {
                // Any failure, including a row that cannot be read, leaves the result at 0 through
                // the empty catch, and GoToQuestionNumber relies on that value when its search
                // begins.
                iQuestionNumber = Convert.ToInt16(m_Reader["QuestionOrder"]);

                if ((m_arrSession[m_iSessionComponent] == "Chemistry") && (m_sTestType != "PCAT"))
	            {
        		    iQuestionNumber -= 40;
	            }
                else if ((m_arrSession[m_iSessionComponent] == "Organic Chemistry") && (m_sTestType != "PCAT"))
	            {
        		    iQuestionNumber -= 70;
	            }
                else if ((m_arrSession[m_iSessionComponent] == "Organic Chemistry") && (m_sTestType == "PCAT"))
	            {
        		    iQuestionNumber -= 30;
	            }
            }
            catch
            {
            }

            return iQuestionNumber;
        }

        /// <summary>
        /// SqliteDataReader only moves forward, so jumping to a question means reopening the
        /// current query and reading row by row until the shown number matches. m_sQuestionSQL
        /// decides which list (all, marked or unanswered) is searched.
        /// </summary>
        public void GoToQuestionNumber(int iQuestionNumber)
        {
            try
            {
                // Saved so the earlier position can be rebuilt if the number is never found.
                int iCurrentCounter = m_iRecordCounter;

                // The old reader is closed before the query is opened again, so only one
                // navigation reader is open at a time.
                m_Reader.Close();
                m_Reader = m_database.GetReader(m_sQuestionSQL);

                m_iRecordCounter = 0;

                // Instruction rows are part of the joined query and count towards
                // m_iRecordCounter. The target question number itself comes from QuestionOrder,
                // not from the row position.
                while (this.GetActualQuestionNumber() != iQuestionNumber)
                {
                    if (m_Reader.Read())
                    {
                        m_iRecordCounter++;
                    }
                    else
                    {
                        // When the list ends without a match, the reader is rebuilt at the saved
                        // position by reading the same number of rows again.
                        MessageBox.Show("Question number outside the range of current questions.", "TopScore Pro");
                        m_Reader.Close();
                        m_Reader = m_database.GetReader(m_sQuestionSQL);

                        m_iRecordCounter = iCurrentCounter;
                        for (int i = 0; i < m_iRecordCounter; i++)
                        {
                            m_Reader.Read();
                        }
                        break;
                    }
                }
                // This runs in both cases, showing either the question that was found or the one
                // that was restored.
                AskQuestion();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        #region Help Menu Items

        // Starts the appropriate help file, or PDF file
        private void topScoreProTutorialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start with a document path opens it with the system's default
                // application for that file type.
                System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/TSPTutorial.pdf");
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void comprehensiveStudyGuideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/ComprehensiveGuideDAT2009.pdf");
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void preparingForTheDATToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // DAT and CDAT share the DAT documents, while OAT and PCAT open RTF files of their
                // own. An empty test type opens nothing.
                if ((m_sTestType == "DAT") || (m_sTestType == "CDAT"))
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/Prepare4dat.pdf");
                }
                else if (m_sTestType == "OAT")
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/prepareoat.rtf");
                }
                else if (m_sTestType == "PCAT")
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/preparepcat.rtf");
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void applyingToDentalSchoolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if ((m_sTestType == "DAT") || (m_sTestType == "CDAT"))
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/Gettingin2ds.pdf");
                }
                else if (m_sTestType == "OAT")
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/gettingin2os.rtf");
                }
                else if (m_sTestType == "PCAT")
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/gettingin2ps.rtf");
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void howToStudyGuideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if ((m_sTestType == "DAT") || (m_sTestType == "CDAT"))
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/Study4dat.pdf");
                }
                else if (m_sTestType == "OAT")
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/studyoat.rtf");
                }
                else if (m_sTestType == "PCAT")
                {
                    System.Diagnostics.Process.Start(m_sPathToHelpFiles + "/studypcat.rtf");
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The About window is brought forward without closing or changing anything in the
                // test.
                aboutDialog.Window.MakeKeyAndOrderFront(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }
        #endregion Help Menu Items

        private void scoreSummaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        private void goToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
            }
            catch
            {
                MessageBox.Show("Cannot run that report.", "TopScore Pro");
            }
        }
        #endregion Class Methods

        #region Events

        /// <summary>
        /// Keyboard shortcuts, handled when the key is released. The letter keys choose the first
        /// enabled group holding that option.
        /// </summary>
        private void TestWindow_KeyPress(object sender, NSEvent e)
        {
            try
            {
                // A
                if (e.KeyCode == 0)
                {
                    // Each letter goes to the first enabled group, trying text, then image, then
                    // passage. That group is cleared first, so only the new cell is on.
                    if (TextOptionA.Enabled)
                    {
                        TextOptions.DeselectAllCells();
                        TextOptionA.State = NSCellStateValue.On;
                    }
                    else if (ImageOptionA.Enabled)
                    {
                        ImageOptions.DeselectAllCells();
                        ImageOptionA.State = NSCellStateValue.On;
                    }
                    else if (ReadCompOptionA.Enabled)
                    {
                        ReadCompOptions.DeselectAllCells();
                        ReadCompOptionA.State = NSCellStateValue.On;
                    }
                }
                // B
                if (e.KeyCode == 11)
                {
                    if (TextOptionB.Enabled)
                    {
                        TextOptions.DeselectAllCells();
                        TextOptionB.State = NSCellStateValue.On;
                    }
                    else if (ImageOptionB.Enabled)
                    {
                        ImageOptions.DeselectAllCells();
                        ImageOptionB.State = NSCellStateValue.On;
                    }
                    else if (ReadCompOptionB.Enabled)
                    {
                        ReadCompOptions.DeselectAllCells();
                        ReadCompOptionB.State = NSCellStateValue.On;
                    }
                }
                // C
                if (e.KeyCode == 8)
                {
                    if (TextOptionC.Enabled)
                    {
                        TextOptions.DeselectAllCells();
                        TextOptionC.State = NSCellStateValue.On;
                    }
                    else if (ImageOptionC.Enabled)
                    {
                        ImageOptions.DeselectAllCells();
                        ImageOptionC.State = NSCellStateValue.On;
                    }
                    else if (ReadCompOptionC.Enabled)
                    {
                        ReadCompOptions.DeselectAllCells();
                        ReadCompOptionC.State = NSCellStateValue.On;
                    }
                }
                // D
                if (e.KeyCode == 2)
                {
                    if (TextOptionD.Enabled)
                    {
                        TextOptions.DeselectAllCells();
                        TextOptionD.State = NSCellStateValue.On;
                    }
                    else if (ImageOptionD.Enabled)
                    {
                        ImageOptions.DeselectAllCells();
                        ImageOptionD.State = NSCellStateValue.On;
                    }
                    else if (ReadCompOptionD.Enabled)
                    {
                        ReadCompOptions.DeselectAllCells();
                        ReadCompOptionD.State = NSCellStateValue.On;
                    }
                }
                // E
                if (e.KeyCode == 14)
                {
                    if (TextOptionE.Enabled)
                    {
                        TextOptions.DeselectAllCells();
                        TextOptionE.State = NSCellStateValue.On;
                    }
                    else if (ImageOptionE.Enabled)
                    {
                        ImageOptions.DeselectAllCells();
                        ImageOptionE.State = NSCellStateValue.On;
                    }
                    else if (ReadCompOptionE.Enabled)
                    {
                        ReadCompOptions.DeselectAllCells();
                        ReadCompOptionE.State = NSCellStateValue.On;
                    }
                }
                // U = Incomplete
                if (e.KeyCode == 34)
                {
                    // Each shortcut acts only when its button is visible, so a key never does
                    // something the current screen does not offer.
                    if (!ReviewUnansweredButton.Hidden)
                    {
                        ReviewUnansweredButton_Click(null, null);
                    }
                }
                // L = Leave
                if (e.KeyCode == 37)
                {
                    if (!LeaveTestButton.Hidden)
                    {
                        LeaveTest();
                    }
                }
                // M = Marked
                if (e.KeyCode == 46)
                {
                    // M opens the marked list on the review table and toggles the mark on a
                    // question screen. The two buttons are never shown at the same time.
                    if (!ReviewMarkedButton.Hidden)
                    {
                        ReviewMarkedButton_Click(null, null);
                    }
                    else if (!MarkButton.Hidden)
                    {
                        MarkButton_Click(null, null);
                    }
                }
                // N = Next
                if (e.KeyCode == 45)
                {
                    if (!NextButton.Hidden)
                    {
                        NextButton_Click(null, null);
                    }
                }
                // P = Previous
                if (e.KeyCode == 35)
                {
                    if (!PreviousButton.Hidden)
                    {
                        PreviousButton_Click(null, null);
                    }
                }
                // R = Review
                if (e.KeyCode == 15)
                {
                    if (!ReviewButton.Hidden)
                    {
                        ReviewButton_Click(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// Switches navigation to the unanswered list and starts at its first row. Later Previous
        /// and Go To reopen this same query.
        /// </summary>
        private void ReviewUnansweredButton_Click(object sender, EventArgs e)
        {
            try
            {
                ReviewButton.Hidden = false;
                QuestionView.Hidden = false;

                // m_Reader is pointed at a new reader. The reader given to ReviewViewDataSource is
                // not closed here.
                m_sQuestionSQL = m_sUnansweredSQL;
                m_Reader = m_database.GetReader(m_sUnansweredSQL);
                m_iRecordCounter = 0;
                GoToNextQuestion();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }

        /// <summary>
        /// As with unanswered, but only marked questions are visited until the student returns to
        /// the full list.
        /// </summary>
        private void ReviewMarkedButton_Click(object sender, EventArgs e)
        {
            try
            {
                ReviewButton.Hidden = false;
                QuestionView.Hidden = false;

                m_sQuestionSQL = m_sMarkedSQL;
                // As with the unanswered list, the row count restarts at 0 so that Previous and Go
                // To count within the marked list.
                m_Reader = m_database.GetReader(m_sMarkedSQL);
                m_iRecordCounter = 0;
                GoToNextQuestion();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.TargetSite.ToString());
            }
        }
        #endregion

        #region Outlets
        /// <summary>
        /// Outlets are filled in by the nib loader when the window loads. Until then each of these
        /// properties is null.
        /// </summary>
        [Outlet]
        private NSTextFieldCell AnsweredCell { get; set; }

        [Outlet]
        private WebView BrowserAnswerA { get; set; }

        [Outlet]
        private WebView BrowserAnswerB { get; set; }

        [Outlet]
        private WebView BrowserAnswerC { get; set; }

        [Outlet]
        private WebView BrowserAnswerD { get; set; }

        [Outlet]
        private WebView BrowserAnswerE { get; set; }

        [Outlet]
        private NSTextField DirectionsLabel { get; set; }

        [Outlet]
        private NSButton ExhibitButton { get; set; }

        [Outlet]
        private NSTextField ExhibitInstructionsLabel { get; set; }

        [Outlet]
        private NSImageView ImageAnswerA { get; set; }

        [Outlet]
        private NSImageView ImageAnswerB { get; set; }

        [Outlet]
        private NSImageView ImageAnswerC { get; set; }

        [Outlet]
        private NSImageView ImageAnswerD { get; set; }

        [Outlet]
        private NSImageView ImageAnswerE { get; set; }

        /// <summary>
        /// The image option cells sit in the ImageOptions matrix, and their State is what
        /// CheckAnswer reads for image answers.
        /// </summary>
        [Outlet]
        private NSButtonCell ImageOptionA { get; set; }

        [Outlet]
        private NSButtonCell ImageOptionB { get; set; }

        [Outlet]
        private NSButtonCell ImageOptionC { get; set; }

        [Outlet]
        private NSButtonCell ImageOptionD { get; set; }

        [Outlet]
        private NSButtonCell ImageOptionE { get; set; }

        /// <summary>
        /// The matrix groups the five image cells, so DeselectAllCells clears them together. Its
        /// Activated event clears the text group.
        /// </summary>
        [Outlet]
        private NSMatrix ImageOptions { get; set; }

        [Outlet]
        private NSButton LeaveTestButton { get; set; }

        [Outlet]
        private NSButton MarkButton { get; set; }

        [Outlet]
        private NSTextFieldCell MarkedCell { get; set; }

        [Outlet]
        private NSTextField MarkedLabel { get; set; }

        [Outlet]
        private NSButton NextButton { get; set; }

        [Outlet]
        private NSImageView PacerImage { get; set; }

        [Outlet]
        private NSTextField PacerQuestionLabel { get; set; }

        [Outlet]
        private NSButton PreviousButton { get; set; }

        [Outlet]
        private WebView QuestionBrowser { get; set; }

        [Outlet]
        private WebView QuestionBrowser2 { get; set; }

        [Outlet]
        private NSImageView QuestionImage { get; set; }

        [Outlet]
        private NSImageView QuestionImage2 { get; set; }

        [Outlet]
        private NSTextFieldCell QuestionNumberCell { get; set; }

        [Outlet]
        private NSTextField QuestionNumberLabel { get; set; }

        /// <summary>
        /// The container that StartSession, AskQuestion, EndTest and the review buttons show and
        /// hide as a whole.
        /// </summary>
        [Outlet]
        private NSView QuestionView { get; set; }

        [Outlet]
        private NSTextField ReadCompAnswerALabel { get; set; }

        [Outlet]
        private NSTextField ReadCompAnswerBLabel { get; set; }

        [Outlet]
        private NSTextField ReadCompAnswerCLabel { get; set; }

        [Outlet]
        private NSTextField ReadCompAnswerDLabel { get; set; }

        [Outlet]
        private NSTextField ReadCompAnswerELabel { get; set; }

        [Outlet]
        private WebView ReadCompBrowser { get; set; }

        [Outlet]
        private NSButtonCell ReadCompOptionA { get; set; }

        [Outlet]
        private NSButtonCell ReadCompOptionB { get; set; }

        [Outlet]
        private NSButtonCell ReadCompOptionC { get; set; }

        [Outlet]
        private NSButtonCell ReadCompOptionD { get; set; }

        [Outlet]
        private NSButtonCell ReadCompOptionE { get; set; }

        /// <summary>
        /// Groups the five passage option cells, which keyboard selection clears before setting a
        /// letter.
        /// </summary>
        [Outlet]
        private NSMatrix ReadCompOptions { get; set; }

        [Outlet]
        private WebView ReadCompQuestionBrowser { get; set; }

        [Outlet]
        private NSButton ReviewButton { get; set; }

        [Outlet]
        private NSTextField ReviewInstructionsLabel { get; set; }

        [Outlet]
        private NSButton ReviewMarkedButton { get; set; }

        [Outlet]
        private NSTableColumn ReviewTableAnsweredColumn { get; set; }

        [Outlet]
        private NSTableHeaderView ReviewTableHeaderView { get; set; }

        [Outlet]
        private NSTableColumn ReviewTableMarkedColumn { get; set; }

        [Outlet]
        private NSTableColumn ReviewTableQuestionNumberColumn { get; set; }

        [Outlet]
        private NSScrollView ReviewTableScrollView { get; set; }

        /// <summary>
        /// Its Activated event, attached in AwakeFromNib, jumps to the question for the clicked
        /// row.
        /// </summary>
        [Outlet]
        private NSTableView ReviewTableView { get; set; }

        [Outlet]
        private NSButton ReviewUnansweredButton { get; set; }

        [Outlet]
        private NSImageView SectionImageView { get; set; }

        [Outlet]
        private NSButton SolutionButton { get; set; }

        [Outlet]
        private NSTextField TestNameLabel { get; set; }

        [Outlet]
        private NSTextField TestTypeLabel { get; set; }

        [Outlet]
        private NSButtonCell TextOptionA { get; set; }

        [Outlet]
        private NSButtonCell TextOptionB { get; set; }

        [Outlet]
        private NSButtonCell TextOptionC { get; set; }

        [Outlet]
        private NSButtonCell TextOptionD { get; set; }

        [Outlet]
        private NSButtonCell TextOptionE { get; set; }

        /// <summary>
        /// Groups the five text option cells. Its Activated event clears the image group.
        /// </summary>
        [Outlet]
        private NSMatrix TextOptions { get; set; }

        /// <summary>
        /// Besides showing the countdown, its text is the expiry signal that Timer_Tick checks.
        /// </summary>
        [Outlet]
        private NSTextField TimerLabel { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and then clears its property. Because of the null
        /// checks, a second call skips every outlet that has already been released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ReviewInstructionsLabel != null)
            {
                ReviewInstructionsLabel.Dispose();
                ReviewInstructionsLabel = null;
            }

            if (AnsweredCell != null)
            {
                AnsweredCell.Dispose();
                AnsweredCell = null;
            }

            if (BrowserAnswerA != null)
            {
                BrowserAnswerA.Dispose();
                BrowserAnswerA = null;
            }

            if (BrowserAnswerB != null)
            {
                BrowserAnswerB.Dispose();
                BrowserAnswerB = null;
            }

            if (BrowserAnswerC != null)
            {
                BrowserAnswerC.Dispose();
                BrowserAnswerC = null;
            }

            if (BrowserAnswerD != null)
            {
                BrowserAnswerD.Dispose();
                BrowserAnswerD = null;
            }

            if (BrowserAnswerE != null)
            {
                BrowserAnswerE.Dispose();
                BrowserAnswerE = null;
            }

            if (DirectionsLabel != null)
            {
                DirectionsLabel.Dispose();
                DirectionsLabel = null;
            }

            if (ExhibitButton != null)
            {
                ExhibitButton.Dispose();
                ExhibitButton = null;
            }

            if (ExhibitInstructionsLabel != null)
            {
                ExhibitInstructionsLabel.Dispose();
                ExhibitInstructionsLabel = null;
            }

            if (ImageAnswerA != null)
            {
                ImageAnswerA.Dispose();
                ImageAnswerA = null;
            }

            if (ImageAnswerB != null)
            {
                ImageAnswerB.Dispose();
                ImageAnswerB = null;
            }

            if (ImageAnswerC != null)
            {
                ImageAnswerC.Dispose();
                ImageAnswerC = null;
            }

            if (ImageAnswerD != null)
            {
                ImageAnswerD.Dispose();
                ImageAnswerD = null;
            }

            if (ImageAnswerE != null)
            {
                ImageAnswerE.Dispose();
                ImageAnswerE = null;
            }

            if (ImageOptionA != null)
            {
                ImageOptionA.Dispose();
                ImageOptionA = null;
            }

            if (ImageOptionB != null)
            {
                ImageOptionB.Dispose();
                ImageOptionB = null;
            }

            if (ImageOptionC != null)
            {
                ImageOptionC.Dispose();
                ImageOptionC = null;
            }

            if (ImageOptionD != null)
            {
                ImageOptionD.Dispose();
                ImageOptionD = null;
            }

            if (ImageOptionE != null)
            {
                ImageOptionE.Dispose();
                ImageOptionE = null;
            }

            if (ImageOptions != null)
            {
                ImageOptions.Dispose();
                ImageOptions = null;
            }

            if (LeaveTestButton != null)
            {
                LeaveTestButton.Dispose();
                LeaveTestButton = null;
            }

            if (MarkButton != null)
            {
                MarkButton.Dispose();
                MarkButton = null;
            }

            if (MarkedCell != null)
            {
                MarkedCell.Dispose();
                MarkedCell = null;
            }

            if (MarkedLabel != null)
            {
                MarkedLabel.Dispose();
                MarkedLabel = null;
            }

            if (NextButton != null)
            {
                NextButton.Dispose();
                NextButton = null;
            }

            if (PacerImage != null)
            {
                PacerImage.Dispose();
                PacerImage = null;
            }

            if (PacerQuestionLabel != null)
            {
                PacerQuestionLabel.Dispose();
                PacerQuestionLabel = null;
            }

            if (PreviousButton != null)
            {
                PreviousButton.Dispose();
                PreviousButton = null;
            }

            if (QuestionBrowser != null)
            {
                QuestionBrowser.Dispose();
                QuestionBrowser = null;
            }

            if (QuestionBrowser2 != null)
            {
                QuestionBrowser2.Dispose();
                QuestionBrowser2 = null;
            }

            if (QuestionImage != null)
            {
                QuestionImage.Dispose();
                QuestionImage = null;
            }

            if (QuestionImage2 != null)
            {
                QuestionImage2.Dispose();
                QuestionImage2 = null;
            }

            if (QuestionNumberCell != null)
            {
                QuestionNumberCell.Dispose();
                QuestionNumberCell = null;
            }

            if (QuestionNumberLabel != null)
            {
                QuestionNumberLabel.Dispose();
                QuestionNumberLabel = null;
            }

            if (QuestionView != null)
            {
                QuestionView.Dispose();
                QuestionView = null;
            }

            if (ReadCompAnswerALabel != null)
            {
                ReadCompAnswerALabel.Dispose();
                ReadCompAnswerALabel = null;
            }

            if (ReadCompAnswerBLabel != null)
            {
                ReadCompAnswerBLabel.Dispose();
                ReadCompAnswerBLabel = null;
            }

            if (ReadCompAnswerCLabel != null)
            {
                ReadCompAnswerCLabel.Dispose();
                ReadCompAnswerCLabel = null;
            }

            if (ReadCompAnswerDLabel != null)
            {
                ReadCompAnswerDLabel.Dispose();
                ReadCompAnswerDLabel = null;
            }

            if (ReadCompAnswerELabel != null)
            {
                ReadCompAnswerELabel.Dispose();
                ReadCompAnswerELabel = null;
            }

            if (ReadCompBrowser != null)
            {
                ReadCompBrowser.Dispose();
                ReadCompBrowser = null;
            }

            if (ReadCompOptionA != null)
            {
                ReadCompOptionA.Dispose();
                ReadCompOptionA = null;
            }

            if (ReadCompOptionB != null)
            {
                ReadCompOptionB.Dispose();
                ReadCompOptionB = null;
            }

            if (ReadCompOptionC != null)
            {
                ReadCompOptionC.Dispose();
                ReadCompOptionC = null;
            }

            if (ReadCompOptionD != null)
            {
                ReadCompOptionD.Dispose();
                ReadCompOptionD = null;
            }

            if (ReadCompOptionE != null)
            {
                ReadCompOptionE.Dispose();
                ReadCompOptionE = null;
            }

            if (ReadCompOptions != null)
            {
                ReadCompOptions.Dispose();
                ReadCompOptions = null;
            }

            if (ReadCompQuestionBrowser != null)
            {
                ReadCompQuestionBrowser.Dispose();
                ReadCompQuestionBrowser = null;
            }

            if (ReviewButton != null)
            {
                ReviewButton.Dispose();
                ReviewButton = null;
            }

            if (ReviewMarkedButton != null)
            {
                ReviewMarkedButton.Dispose();
                ReviewMarkedButton = null;
            }

            if (ReviewTableAnsweredColumn != null)
            {
                ReviewTableAnsweredColumn.Dispose();
                ReviewTableAnsweredColumn = null;
            }

            if (ReviewTableHeaderView != null)
            {
                ReviewTableHeaderView.Dispose();
                ReviewTableHeaderView = null;
            }

            if (ReviewTableMarkedColumn != null)
            {
                ReviewTableMarkedColumn.Dispose();
                ReviewTableMarkedColumn = null;
            }

            if (ReviewTableQuestionNumberColumn != null)
            {
                ReviewTableQuestionNumberColumn.Dispose();
                ReviewTableQuestionNumberColumn = null;
            }

            if (ReviewTableScrollView != null)
            {
                ReviewTableScrollView.Dispose();
                ReviewTableScrollView = null;
            }

            if (ReviewTableView != null)
            {
                ReviewTableView.Dispose();
                ReviewTableView = null;
            }

            if (ReviewUnansweredButton != null)
            {
                ReviewUnansweredButton.Dispose();
                ReviewUnansweredButton = null;
            }

            if (SectionImageView != null)
            {
                SectionImageView.Dispose();
                SectionImageView = null;
            }

            if (SolutionButton != null)
            {
                SolutionButton.Dispose();
                SolutionButton = null;
            }

            if (TestNameLabel != null)
            {
                TestNameLabel.Dispose();
                TestNameLabel = null;
            }

            if (TestTypeLabel != null)
            {
                TestTypeLabel.Dispose();
                TestTypeLabel = null;
            }

            if (TextOptionA != null)
            {
                TextOptionA.Dispose();
                TextOptionA = null;
            }

            if (TextOptionB != null)
            {
                TextOptionB.Dispose();
                TextOptionB = null;
            }

            if (TextOptionC != null)
            {
                TextOptionC.Dispose();
                TextOptionC = null;
            }

            if (TextOptionD != null)
            {
                TextOptionD.Dispose();
                TextOptionD = null;
            }

            if (TextOptionE != null)
            {
                TextOptionE.Dispose();
                TextOptionE = null;
            }

            if (TextOptions != null)
            {
                TextOptions.Dispose();
                TextOptions = null;
            }

            // The timer label is released last. Timer_Tick reads it, so the timer must already be
            // stopped by the time this runs.
            if (TimerLabel != null)
            {
                TimerLabel.Dispose();
                TimerLabel = null;
            }
        }
        #endregion Outlets
    }
}
