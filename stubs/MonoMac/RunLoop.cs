// Stand-in for the MonoMac bindings: the run loop. Instead of mouse and keyboard events it reads
// one typed command a line from standard input and acts on the key window as a user would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.WebKit;

namespace MonoMac.AppKit
{
	internal static class RunLoop
	{
		// The Mac's virtual key codes of the letter keys.
		static readonly Dictionary<char, ushort> s_KeyCodes = new Dictionary<char, ushort>
		{
			{'A', 0}, {'S', 1}, {'D', 2}, {'F', 3}, {'H', 4}, {'G', 5}, {'Z', 6}, {'X', 7}, {'C', 8}, {'V', 9},
			{'B', 11}, {'Q', 12}, {'W', 13}, {'E', 14}, {'R', 15}, {'Y', 16}, {'T', 17}, {'O', 31}, {'U', 32},
			{'I', 34}, {'P', 35}, {'L', 37}, {'J', 38}, {'K', 40}, {'N', 45}, {'M', 46},
		};

		static bool s_bInputEnded;

		static NSApplication App { get { return NSApplication.SharedApplication; } }

		/// <summary>The next input line, or null once the input has ended.</summary>
		internal static string ReadLine()
		{
			Console.Out.Flush();
			string line = s_bInputEnded ? null : Console.In.ReadLine();
			s_bInputEnded = line == null;
			if (line != null)
				Console.WriteLine("> " + line);
			return line;
		}

		/// <summary>Runs commands until stopped says so or the input ends.</summary>
		internal static void Run(Func<bool> stopped)
		{
			s_bInputEnded = false;
			while (!stopped())
			{
				string line = ReadLine();
				if (line == null)
					return;
				try
				{
					Execute(line.Trim());
				}
				catch (Exception ex)
				{
					// An exception that escapes an event handler ends the program.
					if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
						ex = ex.InnerException;
					Console.WriteLine("Unhandled exception: " + ex.GetType().FullName + ": " + ex.Message);
					Console.Out.Flush();
					Environment.Exit(1);
				}
			}
		}

		static void Execute(string line)
		{
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			string first = rest.Split(' ')[0];
			string tail = rest.Length > first.Length ? rest.Substring(first.Length + 1) : string.Empty;
			var key = App.KeyWindow;

			switch (command)
			{
				case "":
					return;
				case "show":
					if (key == null)
					{
						Console.WriteLine("no key window");
						return;
					}
					Console.WriteLine("window \"" + key.Title + "\"");
					Describe(key.ContentView, Console.Out, "  ");
					return;
				case "windows":
					foreach (var window in App.Windows)
						Console.WriteLine((window == key ? "* " : "  ") + "window \"" + window.Title + "\" (" + window.GetType().Name + ")");
					return;
				case "focus":
					var found = App.Windows.LastOrDefault(w => w.Title == rest || w.GetType().Name == rest);
					if (found == null)
						Console.WriteLine("no open window " + rest);
					else
						found.MakeKeyAndOrderFront(null);
					return;
				case "menus":
					if (App.MainMenu != null)
						DescribeMenu(App.MainMenu, "");
					return;
				case "menu":
					var item = VisibleItems(App.MainMenu).FirstOrDefault(i => i.Submenu == null && i.Title == rest);
					if (item == null)
						Console.WriteLine("no visible menu item " + rest);
					else if (!item.Enabled)
						Console.WriteLine("refused: menu item " + rest + " is disabled");
					else
						item.SendAction();
					return;
				case "click":
					Click(key, rest);
					return;
				case "type":
					var field = Find(key, first) as NSTextField;
					if (Usable(field, first))
						field.StringValue = tail;
					return;
				case "select":
					var popup = Find(key, first) as NSPopUpButton;
					if (Usable(popup, first) && !popup.SelectItem(tail))
						Console.WriteLine("no item " + tail + " in " + first);
					return;
				case "row":
					var table = Find(key, first) as NSTableView;
					int row;
					if (Usable(table, first) && int.TryParse(tail, out row))
						table.ClickRow(row);
					return;
				case "key":
					ushort code;
					if (key == null || rest.Length != 1 || !s_KeyCodes.TryGetValue(char.ToUpperInvariant(rest[0]), out code))
						Console.WriteLine("cannot send key " + rest);
					else
						key.KeyUp(new NSEvent(code));
					return;
				case "close":
					if (key != null)
						key.Close();
					return;
				case "wait":
					int seconds;
					if (int.TryParse(rest, out seconds))
						NSTimer.Advance(seconds);
					return;
				case "quit":
					App.Terminate(null);
					return;
				default:
					Console.WriteLine("unknown command " + command);
					return;
			}
		}

		static void Click(NSWindow key, string name)
		{
			var target = Find(key, name);
			var cell = target as NSButtonCell;
			if (cell != null && cell.Control is NSMatrix)
			{
				if (Usable(cell.Control, name, cell.Enabled && !cell.Transparent))
					((NSMatrix)cell.Control).ClickCell(cell);
				return;
			}
			var button = target as NSButton ?? (cell != null ? cell.Control as NSButton : null);
			if (Usable(button, name))
				button.PerformClick();
		}

		static bool Usable(NSControl control, string name, bool enabled = true)
		{
			if (control == null)
				Console.WriteLine("no control " + name);
			else if (control.IsHiddenOrHasHiddenAncestor)
				Console.WriteLine("refused: " + name + " is hidden");
			else if (!control.Enabled || !enabled)
				Console.WriteLine("refused: " + name + " is disabled");
			else
				return true;
			return false;
		}

		/// <summary>The control or cell of the key window with that outlet name, else that title.</summary>
		static NSObject Find(NSWindow window, string name)
		{
			if (window == null || window.ContentView == null)
				return null;
			var all = Controls(window.ContentView).ToList();
			return all.FirstOrDefault(o => o.OutletName == name) ??
				all.FirstOrDefault(o => (o is NSCell && ((NSCell)o).Title == name) || (o is NSButton && ((NSButton)o).Title == name));
		}

		static IEnumerable<NSObject> Controls(NSView view)
		{
			yield return view;
			var control = view as NSControl;
			if (control != null)
			{
				yield return control.Cell;
				if (control is NSMatrix)
					foreach (var cell in ((NSMatrix)control).Cells)
						yield return cell;
			}
			foreach (var sub in view.Subviews)
				foreach (var o in Controls(sub))
					yield return o;
		}

		static IEnumerable<NSMenuItem> VisibleItems(NSMenu menu)
		{
			if (menu == null)
				yield break;
			foreach (var item in menu.Items.Where(i => !i.Hidden))
			{
				yield return item;
				foreach (var sub in VisibleItems(item.Submenu))
					yield return sub;
			}
		}

		static void DescribeMenu(NSMenu menu, string indent)
		{
			foreach (var item in menu.Items.Where(i => !i.Hidden))
			{
				Console.WriteLine(indent + item.Title + (item.Enabled ? "" : " (disabled)"));
				if (item.Submenu != null)
					DescribeMenu(item.Submenu, indent + "  ");
			}
		}

		static string Label(NSObject o, string kind, string text)
		{
			string name = o.OutletName ?? (o is NSControl ? ((NSControl)o).Cell.OutletName : null);
			return kind + (name != null ? " " + name : "") + (text != null ? " \"" + text + "\"" : "");
		}

		/// <summary>Writes each visible control under view: name, text or title, state, cells.</summary>
		internal static void Describe(NSView view, TextWriter output, string indent)
		{
			if (view == null || view.Hidden)
				return;
			var control = view as NSControl;
			string line = null;
			if (view is WebView)
			{
				var text = WebView.HtmlToText(((WebView)view).MainFrame.Html);
				line = Label(view, "web", null) + ":" + (text.Length == 0 ? " (empty)" : "\n" + indent + "    " + text.Replace("\n", "\n" + indent + "    "));
			}
			else if (view is NSButton)
			{
				var button = (NSButton)view;
				bool check = button.Cell.ButtonType == "check";
				line = Label(view, check ? "checkbox" : "button", button.Title) + (check ? " [" + button.State.ToString().ToLower() + "]" : "");
			}
			else if (view is NSTextField)
			{
				var field = (NSTextField)view;
				line = Label(view, ((NSTextFieldCell)field.Cell).Editable ? "textbox" : "text", field.StringValue) + (field.TextColor != null ? " (" + field.TextColor + ")" : "");
			}
			else if (view is NSPopUpButton)
			{
				var popup = (NSPopUpButton)view;
				line = Label(view, "popup", popup.TitleOfSelectedItem) + " items: " + string.Join(" | ", popup.Items);
			}
			else if (view is NSImageView)
			{
				var image = ((NSImageView)view).Image;
				line = Label(view, "image", null) + " " + (image == null ? "(none)" : image.ToString());
			}
			else if (view is NSMatrix && ((NSMatrix)view).Cells.Any(c => !c.Transparent))
			{
				line = Label(view, "matrix", null);
				foreach (var cell in ((NSMatrix)view).Cells.Where(c => !c.Transparent))
					line += "\n" + indent + "  " + Label(cell, "radio", cell.Title) + " [" + cell.State.ToString().ToLower() + "]" + (cell.Enabled ? "" : " (disabled)");
			}
			else if (view is NSTableView)
			{
				var table = (NSTableView)view;
				line = Label(view, "table", null) + " columns: " + string.Join(" | ", table.Columns.Select(c => c.HeaderCell.StringValue));
				for (int r = 0; r < table.Rows.Count; r++)
					line += "\n" + indent + "  row " + r + ": " + string.Join(" | ", table.Rows[r]);
			}
			if (line != null)
				output.WriteLine(indent + line + (control != null && !control.Enabled ? " (disabled)" : ""));
			foreach (var sub in view.Subviews)
				Describe(sub, output, indent);
		}
	}
}
