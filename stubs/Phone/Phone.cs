// Stand-in for the Windows Phone 8 shell (Microsoft.Phone.Controls, .Shell, .Tasks, .Info, .Net) and
// the accelerometer (Microsoft.Devices.Sensors). Plain: a task's Show() writes what it would open to
// standard output; the accelerometer never reports. The host (the program that runs the game) drives
// navigation, the Back key and the app's lifetime events through the methods marked "called by the host".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
	public enum PageOrientation { PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

	public class OrientationChangedEventArgs : EventArgs
	{
		public OrientationChangedEventArgs(PageOrientation orientation)
		{
			Orientation = orientation;
		}

		public PageOrientation Orientation { get; private set; }
	}

	public class PhoneApplicationPage : UIElement
	{
		public event EventHandler Loaded;

		protected virtual void OnBackKeyPress(CancelEventArgs e)
		{
		}

		protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
		{
		}

		internal void RaiseLoaded()
		{
			if (Loaded != null)
				Loaded(this, EventArgs.Empty);
		}

		internal void RaiseBackKeyPress(CancelEventArgs e)
		{
			OnBackKeyPress(e);
		}
	}

	public class JournalEntry
	{
		internal JournalEntry(Uri source)
		{
			Source = source;
		}

		public Uri Source { get; private set; }
	}

	public class PhoneApplicationFrame : UIElement
	{
		readonly Stack<JournalEntry> backStack_ = new Stack<JournalEntry>();
		Uri source_;

		public event EventHandler<NavigationEventArgs> Navigated;
		public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

		public XmlLanguage Language { get; set; }
		public FlowDirection FlowDirection { get; set; }

		/// <summary>The page shown.</summary>
		public object Content { get; private set; }

		/// <summary>
		/// Called by the host with a page address such as "/MainPage.xaml": makes the page class of
		/// that name from the Application's assembly and shows it. A failure goes to NavigationFailed
		/// and is rethrown unless a handler marks it handled.
		/// </summary>
		public bool Navigate(Uri source)
		{
			PhoneApplicationPage page;
			try
			{
				var name = Path.GetFileNameWithoutExtension(source.OriginalString);
				var type = Application.Current.GetType().Assembly.GetTypes()
					.First(t => t.Name == name && t.IsSubclassOf(typeof(PhoneApplicationPage)));
				page = (PhoneApplicationPage)Activator.CreateInstance(type,
					BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception e)
			{
				var args = new NavigationFailedEventArgs(source, e);
				if (NavigationFailed != null)
					NavigationFailed(this, args);
				if (!args.Handled)
					throw;
				return false;
			}
			if (Content != null)
				backStack_.Push(new JournalEntry(source_));
			source_ = source;
			Content = page;
			if (Navigated != null)
				Navigated(this, new NavigationEventArgs(NavigationMode.New, page, source));
			page.RaiseLoaded();
			return true;
		}

		/// <summary>Null once the back stack is empty.</summary>
		public JournalEntry RemoveBackEntry()
		{
			return backStack_.Count > 0 ? backStack_.Pop() : null;
		}

		/// <summary>
		/// Called by the host for the hardware Back key; true when the page let it through, which
		/// closes the app.
		/// </summary>
		public bool PressBackKey()
		{
			var e = new CancelEventArgs();
			var page = Content as PhoneApplicationPage;
			if (page != null)
				page.RaiseBackKeyPress(e);
			return !e.Cancel;
		}
	}
}

namespace Microsoft.Phone.Shell
{
	public enum IdleDetectionMode { Enabled, Disabled }

	public class LaunchingEventArgs : EventArgs { }
	public class ActivatedEventArgs : EventArgs { }
	public class DeactivatedEventArgs : EventArgs { }
	public class ClosingEventArgs : EventArgs { }

	public class PhoneApplicationService
	{
		static PhoneApplicationService current_;

		/// <summary>The service App.xaml declares, or one made at first use.</summary>
		public static PhoneApplicationService Current
		{
			get { return current_ ?? new PhoneApplicationService(); }
		}

		public PhoneApplicationService()
		{
			current_ = this;
		}

		public event EventHandler<LaunchingEventArgs> Launching;
		public event EventHandler<ActivatedEventArgs> Activated;
		public event EventHandler<DeactivatedEventArgs> Deactivated;
		public event EventHandler<ClosingEventArgs> Closing;

		/// <summary>Kept only; the host's screen does not lock.</summary>
		public IdleDetectionMode UserIdleDetectionMode { get; set; }

		/// <summary>Called by the host when the app starts fresh.</summary>
		public void RaiseLaunching()
		{
			if (Launching != null)
				Launching(this, new LaunchingEventArgs());
		}

		/// <summary>Called by the host when the app goes to the background.</summary>
		public void RaiseDeactivated()
		{
			if (Deactivated != null)
				Deactivated(this, new DeactivatedEventArgs());
		}

		/// <summary>Called by the host when the app closes.</summary>
		public void RaiseClosing()
		{
			if (Closing != null)
				Closing(this, new ClosingEventArgs());
		}
	}

	public static class SystemTray
	{
		/// <summary>Kept only; the host draws no status bar.</summary>
		public static bool IsVisible { get; set; }
	}
}

namespace Microsoft.Phone.Tasks
{
	public enum MarketplaceContentType { Applications }

	public class WebBrowserTask
	{
		public string URL { get; set; }

		public void Show()
		{
			Console.WriteLine("WebBrowserTask: " + URL);
		}
	}

	public class MarketplaceReviewTask
	{
		public void Show()
		{
			Console.WriteLine("MarketplaceReviewTask: this app's review page");
		}
	}

	public class MarketplaceDetailTask
	{
		public MarketplaceContentType ContentType { get; set; }

		public void Show()
		{
			Console.WriteLine("MarketplaceDetailTask: this app's page (" + ContentType + ")");
		}
	}
}

// Named by `using` only.
namespace Microsoft.Phone.Info { internal static class NamespaceMarker { } }
namespace Microsoft.Phone.Net { internal static class NamespaceMarker { } }

namespace Microsoft.Devices.Sensors
{
	public class AccelerometerReading
	{
		public Microsoft.Xna.Framework.Vector3 Acceleration { get; private set; }
	}

	public class SensorReadingEventArgs<T> : EventArgs
	{
		public T SensorReading { get; private set; }
	}

	public class AccelerometerFailedException : Exception { }

	/// <summary>There is no sensor: Start succeeds and no reading ever comes.</summary>
	public class Accelerometer
	{
		public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

		public void Start()
		{
		}
	}
}
