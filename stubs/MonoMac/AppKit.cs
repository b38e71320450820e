// Stand-in for the MonoMac bindings (MonoMac.AppKit): a plain, text-driven replacement for
// Cocoa's AppKit. It draws nothing; windows and controls keep the state the app gives them, and
// the typed commands of RunLoop.cs act on them as a user would.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public enum NSCellStateValue { Mixed = -1, Off = 0, On = 1 }

	public enum NSImageAlignment { Center, Top, TopLeft, TopRight, Left, Bottom, BottomLeft, BottomRight, Right }

	public class NSApplicationDelegate : NSObject
	{
		public virtual void FinishedLaunching(NSObject notification) { }
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) { return false; }
	}

	public class NSApplication : NSObject
	{
		static NSApplication s_Shared;

		internal readonly List<NSWindow> Windows = new List<NSWindow>();
		internal NSWindow KeyWindow;
		internal NSMenu MainMenu;
		internal bool MainLoopRunning;
		readonly Stack<bool[]> m_ModalSessions = new Stack<bool[]>();

		public static NSApplication SharedApplication
		{
			get { return s_Shared ?? (s_Shared = new NSApplication()); }
		}

		public NSApplicationDelegate Delegate { get; set; }

		/// <summary>Starts a fresh application: no windows, timers or modal sessions.</summary>
		public static void Init()
		{
			s_Shared = new NSApplication();
			NSTimer.Scheduled.Clear();
		}

		/// <summary>Loads the main nib named in Info.plist, finishes launching and runs the loop.</summary>
		public static void Main(string[] args)
		{
			var app = SharedApplication;
			NSBundle.LoadNib(NSBundle.MainBundle.ObjectForInfoDictionary("NSMainNibFile").ToString(), app);
			if (app.Delegate != null)
				app.Delegate.FinishedLaunching(new NSNotification());
			app.Run();
		}

		/// <summary>Runs the main loop until the input ends.</summary>
		public void Run()
		{
			MainLoopRunning = true;
			try
			{
				RunLoop.Run(() => false);
			}
			finally
			{
				MainLoopRunning = false;
			}
		}

		public int RunModalForWindow(NSWindow theWindow)
		{
			var stopped = new bool[1];
			m_ModalSessions.Push(stopped);
			try
			{
				theWindow.MakeKeyAndOrderFront(this);
				RunLoop.Run(() => stopped[0]);
			}
			finally
			{
				m_ModalSessions.Pop();
			}
			return stopped[0] ? -1000 : -1001;
		}

		/// <summary>Ends the innermost modal session; does nothing outside one.</summary>
		public void StopModal()
		{
			if (m_ModalSessions.Count > 0)
				m_ModalSessions.Peek()[0] = true;
		}

		internal bool InModalSession { get { return m_ModalSessions.Count > 0; } }

		public void ArrangeInFront(NSObject sender) { }

		public void Terminate(NSObject sender)
		{
			Console.Out.Flush();
			Environment.Exit(0);
		}

		internal void WindowOrderedFront(NSWindow window)
		{
			Windows.Remove(window);
			Windows.Add(window);
			KeyWindow = window;
		}

		internal void WindowClosed(NSWindow window)
		{
			Windows.Remove(window);
			if (KeyWindow == window)
				KeyWindow = Windows.LastOrDefault();
			if (Windows.Count == 0 && MainLoopRunning && !InModalSession && Delegate != null &&
				Delegate.ApplicationShouldTerminateAfterLastWindowClosed(this))
			{
				Terminate(this);
			}
		}
	}

	public class NSResponder : NSObject
	{
		public NSResponder() { }
		public NSResponder(IntPtr handle) : base(handle) { }
		public NSResponder(NSCoder coder) : base(coder) { }

		public virtual void KeyUp(NSEvent theEvent) { }
	}

	public class NSEvent : NSObject
	{
		internal NSEvent(ushort keyCode) { KeyCode = keyCode; }
		public ushort KeyCode { get; private set; }
	}

	public class NSWindowDelegate : NSObject
	{
		public virtual void WillClose(NSNotification notification) { }
	}

	public class NSWindow : NSResponder
	{
		RectangleF m_Frame;

		public NSWindow() { ReleasedWhenClosed = true; }
		public NSWindow(IntPtr handle) : base(handle) { ReleasedWhenClosed = true; }
		public NSWindow(NSCoder coder) : base(coder) { ReleasedWhenClosed = true; }

		public string Title { get; set; }
		public NSWindowDelegate Delegate { get; set; }
		public bool ReleasedWhenClosed { get; set; }
		public NSView ContentView { get; set; }
		public NSWindowController WindowController { get; internal set; }
		public bool IsVisible { get; private set; }
		public RectangleF Frame { get { return m_Frame; } }

		public void SetFrameOrigin(PointF aPoint)
		{
			m_Frame.Location = aPoint;
		}

		public void MakeKeyAndOrderFront(NSObject sender)
		{
			IsVisible = true;
			NSApplication.SharedApplication.WindowOrderedFront(this);
		}

		public void OrderFront(NSObject sender)
		{
			MakeKeyAndOrderFront(sender);
		}

		public void Close()
		{
			if (!IsVisible)
				return;
			IsVisible = false;
			if (Delegate != null)
				Delegate.WillClose(new NSNotification());
			NSApplication.SharedApplication.WindowClosed(this);
		}

		/// <summary>A key released in the window reaches its controller.</summary>
		public override void KeyUp(NSEvent theEvent)
		{
			if (WindowController != null)
				WindowController.KeyUp(theEvent);
		}

		public void Print(NSObject sender)
		{
			Console.WriteLine("[print] window \"" + Title + "\"");
			RunLoop.Describe(ContentView, Console.Out, "  ");
		}
	}

	public class NSWindowController : NSResponder
	{
		readonly string m_sNibName;
		NSWindow m_Window;
		bool m_bNibLoaded;

		public NSWindowController(IntPtr handle) : base(handle) { }
		public NSWindowController(NSCoder coder) : base(coder) { }
		public NSWindowController(string windowNibName) { m_sNibName = windowNibName; }

		/// <summary>The nib is loaded the first time the window is asked for.</summary>
		public NSWindow Window
		{
			get
			{
				if (m_Window == null && !m_bNibLoaded && m_sNibName != null)
				{
					m_bNibLoaded = true;
					NibLoader.Load(m_sNibName, this);
				}
				return m_Window;
			}
		}

		internal void SetWindow(NSWindow window)
		{
			m_Window = window;
			window.WindowController = this;
		}

		public virtual void Close()
		{
			if (m_Window != null)
				m_Window.Close();
		}
	}

	public class NSColor : NSObject
	{
		readonly string m_sName;
		NSColor(string name) { m_sName = name; }
		public static NSColor Red { get { return new NSColor("red"); } }
		public static NSColor Green { get { return new NSColor("green"); } }
		public static NSColor Orange { get { return new NSColor("orange"); } }
		public override string ToString() { return m_sName; }
	}

	public class NSImage : NSObject
	{
		internal string Name;
		internal byte[] Bytes;

		public NSImage(NSData data) { Bytes = data.Bytes; }
		NSImage() { }

		/// <summary>An image of Contents/Resources by name (any extension), or null.</summary>
		public static NSImage ImageNamed(string name)
		{
			string sFolder = NSBundle.MainBundle.ResourcePath;
			string sFile = Directory.Exists(sFolder) ? Directory.GetFiles(sFolder, name + ".*").FirstOrDefault() : null;
			return sFile == null ? null : new NSImage { Name = name, Bytes = File.ReadAllBytes(sFile) };
		}

		public override string ToString()
		{
			return Name ?? "<" + Bytes.Length + " bytes>";
		}
	}

	public class NSView : NSResponder
	{
		internal readonly List<NSView> Subviews = new List<NSView>();
		internal NSView Superview;

		public NSView() { }
		public NSView(IntPtr handle) : base(handle) { }
		public NSView(NSCoder coder) : base(coder) { }

		public bool Hidden { get; set; }

		internal bool IsHiddenOrHasHiddenAncestor
		{
			get { return Hidden || (Superview != null && Superview.IsHiddenOrHasHiddenAncestor); }
		}

		internal void AddSubview(NSView view)
		{
			view.Superview = this;
			Subviews.Add(view);
		}

		public void Print(NSObject sender)
		{
			Console.WriteLine("[print]");
			RunLoop.Describe(this, Console.Out, "  ");
		}
	}

	public class NSCell : NSObject
	{
		internal string Text = string.Empty;
		internal NSControl Control;
		internal string ButtonType;

		public NSCell() { Enabled = true; }

		public string Title { get { return Text; } set { Text = value ?? string.Empty; } }
		public string StringValue { get { return Text; } set { Text = value ?? string.Empty; } }
		public NSCellStateValue State { get; set; }
		public bool Enabled { get; set; }
	}

	public class NSButtonCell : NSCell
	{
		public bool Transparent { get; set; }
	}

	public class NSTextFieldCell : NSCell
	{
		public NSColor TextColor { get; set; }
		internal bool Editable;
	}

	public class NSTableHeaderCell : NSTextFieldCell { }

	public class NSControl : NSView
	{
		NSCell m_Cell;

		public NSControl() { }
		public NSControl(IntPtr handle) : base(handle) { }
		public NSControl(NSCoder coder) : base(coder) { }

		public event EventHandler Activated;

		internal virtual NSCell Cell
		{
			get { return m_Cell ?? (Cell = new NSCell()); }
			set { m_Cell = value; value.Control = this; }
		}

		public bool Enabled { get { return Cell.Enabled; } set { Cell.Enabled = value; } }
		public string StringValue { get { return Cell.StringValue; } set { Cell.StringValue = value; } }

		/// <summary>What a user's action on the control does: it sends the control's action.</summary>
		internal void SendAction()
		{
			if (Activated != null)
				Activated(this, EventArgs.Empty);
		}
	}

	public class NSButton : NSControl
	{
		public NSButton() { }
		public NSButton(IntPtr handle) : base(handle) { }
		public NSButton(NSCoder coder) : base(coder) { }

		public string Title { get { return Cell.Title; } set { Cell.Title = value; } }
		public NSCellStateValue State { get { return Cell.State; } set { Cell.State = value; } }

		internal void PerformClick()
		{
			if (Cell.ButtonType == "check")
				State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			SendAction();
		}
	}

	public class NSTextField : NSControl
	{
		public NSTextField() { Cell = new NSTextFieldCell(); }
		public NSTextField(IntPtr handle) : base(handle) { Cell = new NSTextFieldCell(); }
		public NSTextField(NSCoder coder) : base(coder) { Cell = new NSTextFieldCell(); }

		public NSColor TextColor
		{
			get { return ((NSTextFieldCell)Cell).TextColor; }
			set { ((NSTextFieldCell)Cell).TextColor = value; }
		}
	}

	public class NSPopUpButton : NSControl
	{
		internal readonly List<string> Items = new List<string>();
		int m_iSelected = -1;

		public void RemoveAllItems()
		{
			Items.Clear();
			m_iSelected = -1;
		}

		public void AddItem(string title)
		{
			Items.Add(title);
			if (m_iSelected < 0)
				m_iSelected = 0;
		}

		/// <summary>Selects the item of that title, adding it when there is none.</summary>
		public void SetTitle(string aString)
		{
			if (!Items.Contains(aString))
				Items.Add(aString);
			m_iSelected = Items.IndexOf(aString);
		}

		public string TitleOfSelectedItem { get { return m_iSelected < 0 ? null : Items[m_iSelected]; } }

		internal bool SelectItem(string title)
		{
			if (!Items.Contains(title))
				return false;
			m_iSelected = Items.IndexOf(title);
			SendAction();
			return true;
		}
	}

	public class NSImageView : NSControl
	{
		public NSImage Image { get; set; }
		public NSImageAlignment ImageAlignment { get; set; }
	}

	public class NSMatrix : NSControl
	{
		internal readonly List<NSButtonCell> Cells = new List<NSButtonCell>();

		internal void AddCell(NSButtonCell cell)
		{
			cell.Control = this;
			Cells.Add(cell);
		}

		public void DeselectAllCells()
		{
			foreach (var cell in Cells)
				cell.State = NSCellStateValue.Off;
		}

		/// <summary>A click on a radio cell turns it on and the others off, then sends the action.</summary>
		internal void ClickCell(NSButtonCell cell)
		{
			DeselectAllCells();
			cell.State = NSCellStateValue.On;
			SendAction();
		}
	}

	public class NSScrollView : NSView { }

	public class NSTableHeaderView : NSView { }

	public class NSTableColumn : NSObject
	{
		public NSTableColumn() { HeaderCell = new NSTableHeaderCell(); }
		public NSTableHeaderCell HeaderCell { get; internal set; }
		public NSCell DataCell { get; internal set; }
	}

	public class NSTableViewDataSource : NSObject { }

	public class NSTableView : NSControl
	{
		internal readonly List<NSTableColumn> Columns = new List<NSTableColumn>();
		internal readonly List<string[]> Rows = new List<string[]>();
		NSTableViewDataSource m_DataSource;

		public NSTableView() { ClickedRow = -1; }

		public int ClickedRow { get; private set; }

		/// <summary>Setting a data source fetches every cell once, row by row, columns in order.</summary>
		public NSTableViewDataSource DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				Rows.Clear();
				if (value == null)
					return;
				var count = Exported(value, "numberOfRowsInTableView:");
				var cell = Exported(value, "tableView:objectValueForTableColumn:row:");
				int iRows = Convert.ToInt32(count.Invoke(value, new object[] { this }));
				for (int row = 0; row < iRows; row++)
				{
					Rows.Add(Columns.Select(col =>
					{
						var obj = cell.Invoke(value, new object[] { this, col, row });
						return obj == null ? string.Empty : obj.ToString();
					}).ToArray());
				}
			}
		}

		static MethodInfo Exported(object target, string selector)
		{
			return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(m => m.GetCustomAttributes(typeof(ExportAttribute), true).Cast<ExportAttribute>().Any(e => e.Selector == selector));
		}

		internal void ClickRow(int row)
		{
			ClickedRow = row;
			SendAction();
		}
	}

	public class NSMenu : NSObject
	{
		internal readonly List<NSMenuItem> Items = new List<NSMenuItem>();
		public NSMenu(string title) { Title = title; }
		public string Title { get; set; }
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem(string title) { Title = title; Enabled = true; }

		public string Title { get; set; }
		public bool Hidden { get; set; }
		public bool Enabled { get; set; }
		public NSMenu Submenu { get; internal set; }
		public event EventHandler Activated;

		internal void SendAction()
		{
			if (Activated != null)
				Activated(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Prints the alert and reads the next input line as the title of the button pressed.
	/// </summary>
	public class NSAlert : NSObject
	{
		readonly List<string> m_Buttons = new List<string>();

		public string MessageText { get; set; }
		public string InformativeText { get; set; }

		public NSButton AddButton(string title)
		{
			m_Buttons.Add(title);
			return new NSButton { Title = title };
		}

		/// <summary>1000 for the first button, 1001 for the second; at the end of input, the last.</summary>
		public int RunModal()
		{
			var buttons = m_Buttons.Count == 0 ? new List<string> { "OK" } : m_Buttons;
			Console.WriteLine("[alert] " + MessageText);
			foreach (var line in (InformativeText ?? string.Empty).Split('\n'))
				Console.WriteLine("  " + line);
			Console.WriteLine("  buttons: " + string.Join(" | ", buttons));
			while (true)
			{
				string sAnswer = RunLoop.ReadLine();
				if (sAnswer == null)
					return 1000 + buttons.Count - 1;
				int index = buttons.FindIndex(b => string.Equals(b, sAnswer.Trim(), StringComparison.OrdinalIgnoreCase));
				if (index >= 0)
					return 1000 + index;
				Console.WriteLine("  no button \"" + sAnswer.Trim() + "\"; answer with a button title");
			}
		}
	}
}
