// Stand-in for the MonoMac bindings (MonoMac.WebKit): a web view that keeps the HTML it was
// given and reads its text; it renders nothing.
using System;
using System.Net;
using System.Text.RegularExpressions;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace MonoMac.WebKit
{
	public class WebView : NSView
	{
		public WebView() { MainFrame = new WebFrame(this); }
		public WebView(NSCoder coder) : this() { }

		public WebFrame MainFrame { get; private set; }
		public DomDocument MainFrameDocument { get { return new DomDocument { TextContent = HtmlToText(MainFrame.Html) }; } }
		/// <summary>Nothing is drawn, so the text size does not show.</summary>
		public void MakeTextSmaller(NSObject sender) { }

		/// <summary>The text the HTML shows: block ends become line breaks, cells are set apart.</summary>
		internal static string HtmlToText(string html)
		{
			if (string.IsNullOrEmpty(html))
				return string.Empty;
			string text = Regex.Replace(html, @"<(br|hr)\s*/?>|</(p|tr|h\d|div|li)>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</t[dh]>", " | ", RegexOptions.IgnoreCase);
			text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty)).Replace('\u00a0', ' ');
			var lines = Regex.Split(text, @"\r?\n|\r");
			for (int i = 0; i < lines.Length; i++)
				lines[i] = Regex.Replace(lines[i], @"\s+", " ").Trim().TrimEnd('|').Trim();
			return string.Join("\n", Array.FindAll(lines, l => l.Length > 0));
		}
	}

	public class WebFrame : NSObject
	{
		internal string Html = string.Empty;

		internal WebFrame(WebView view) { FrameView = new WebFrameView(view); }

		public WebFrameView FrameView { get; private set; }

		public void LoadHtmlString(string htmlString, NSUrl baseUrl)
		{
			Html = htmlString ?? string.Empty;
		}
	}

	public class WebFrameView : NSObject
	{
		internal WebFrameView(WebView view) { DocumentView = view; }

		/// <summary>The view that shows the document; here the web view itself.</summary>
		public NSView DocumentView { get; private set; }
	}

	public class DomDocument : NSObject
	{
		public string TextContent { get; internal set; }
	}
}
