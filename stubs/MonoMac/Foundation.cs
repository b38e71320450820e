// Stand-in for the MonoMac bindings (MonoMac.Foundation): a plain replacement for Cocoa's
// Foundation that draws nothing. It holds only the types and members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MonoMac.Foundation
{
	/// <summary>Names a managed class for the nib loader (a XIB's customClass).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute() { }
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	/// <summary>Names a method or constructor by its Objective-C selector.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string selector) { Selector = selector; }
		public string Selector { get; set; }
	}

	/// <summary>Marks a property that a nib's outlet connection sets.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
		public OutletAttribute() { }
		public OutletAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	public class NSObject : IDisposable
	{
		/// <summary>The outlet name a nib gave this object; commands find controls by it.</summary>
		internal string OutletName;

		public NSObject() { }
		public NSObject(IntPtr handle) { }
		public NSObject(NSCoder coder) { }

		public virtual void AwakeFromNib() { }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }
	}

	public class NSCoder : NSObject { }

	public class NSNotification : NSObject { }

	public class NSString : NSObject
	{
		readonly string m_sValue;
		public NSString(string str) { m_sValue = str ?? string.Empty; }
		public override string ToString() { return m_sValue; }
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string path, bool isDir) { }
	}

	public class NSData : NSObject
	{
		internal byte[] Bytes;
		public static NSData FromArray(byte[] buffer) { return new NSData { Bytes = (byte[])buffer.Clone() }; }
	}

	public class NSBundle : NSObject
	{
		/// <summary>Points the main bundle at another .app folder (tests run on a copy).</summary>
		public const string BundlePathVariable = "MONOMAC_BUNDLE_PATH";

		static NSBundle s_Main;
		Dictionary<string, string> m_Info;

		public static NSBundle MainBundle
		{
			get
			{
				string sPath = Environment.GetEnvironmentVariable(BundlePathVariable);
				if (string.IsNullOrEmpty(sPath))
				{
					// The program's assemblies sit in X.app/Contents/MonoBundle, as on a Mac.
					sPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
				}
				sPath = sPath.TrimEnd('/');
				if (s_Main == null || s_Main.BundlePath != sPath)
					s_Main = new NSBundle { BundlePath = sPath };
				return s_Main;
			}
		}

		public string BundlePath { get; private set; }

		internal string ResourcePath { get { return System.IO.Path.Combine(BundlePath, "Contents", "Resources"); } }

		public NSObject ObjectForInfoDictionary(string key)
		{
			if (m_Info == null)
			{
				m_Info = new Dictionary<string, string>();
				var dict = XDocument.Load(System.IO.Path.Combine(BundlePath, "Contents", "Info.plist")).Root.Element("dict");
				string sKey = null;
				foreach (var el in dict.Elements())
				{
					if (el.Name == "key")
						sKey = el.Value;
					else if (sKey != null)
						m_Info[sKey] = el.Value;
				}
			}
			string sValue;
			return m_Info.TryGetValue(key, out sValue) ? new NSString(sValue) : null;
		}

		/// <summary>Loads Contents/Resources/nibName.xib with the given File's Owner.</summary>
		public static bool LoadNib(string nibName, NSObject owner)
		{
			MonoMac.AppKit.NibLoader.Load(nibName, owner);
			return true;
		}
	}

	/// <summary>
	/// Timers fire only when the run loop is told that time passes (the `wait N` command), one
	/// second at a time.
	/// </summary>
	public class NSTimer : NSObject
	{
		internal static List<NSTimer> Scheduled = new List<NSTimer>();
		internal static long Now;

		double m_dInterval;
		double m_dNextFire;
		Action m_Action;

		public static NSTimer CreateRepeatingScheduledTimer(double seconds, Action action)
		{
			var timer = new NSTimer { m_dInterval = seconds, m_dNextFire = Now + seconds, m_Action = action, IsValid = true };
			Scheduled.Add(timer);
			return timer;
		}

		public bool IsValid { get; private set; }

		public void Invalidate()
		{
			IsValid = false;
			Scheduled.Remove(this);
		}

		/// <summary>Lets the given number of seconds pass, firing each due timer.</summary>
		internal static void Advance(int seconds)
		{
			for (int i = 0; i < seconds; i++)
			{
				Now++;
				foreach (var timer in Scheduled.ToList())
				{
					if (timer.IsValid && timer.m_dNextFire <= Now)
					{
						timer.m_dNextFire += timer.m_dInterval;
						timer.m_Action();
					}
				}
			}
		}
	}

	public class NSThread : NSObject
	{
		public static void SleepFor(double seconds)
		{
			System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
		}
	}
}
