// Stand-in for the Silverlight UI host of Windows Phone 8 (System.Windows): Application, UIElement,
// the UI thread's Dispatcher, touch input, navigation event args, XmlLanguage. There is no XAML
// runtime: the host (the program that runs the game) calls the few public methods marked
// "called by the host" to pump the dispatcher and pass touches on.
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace System.Windows
{
	public class Application
	{
		public static Application Current { get; private set; }

		public Application()
		{
			Current = this;
		}

		public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

		public UIElement RootVisual { get; set; }

		public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();

		/// <summary>Tells UnhandledException; true when a handler marked the exception handled.</summary>
		internal static bool ReportUnhandled(Exception e)
		{
			var args = new ApplicationUnhandledExceptionEventArgs(e);
			if (Current != null && Current.UnhandledException != null)
				Current.UnhandledException(Current, args);
			return args.Handled;
		}
	}

	public class ApplicationUnhandledExceptionEventArgs : EventArgs
	{
		public ApplicationUnhandledExceptionEventArgs(Exception e)
		{
			ExceptionObject = e;
		}

		public Exception ExceptionObject { get; private set; }
		public bool Handled { get; set; }
	}

	public class UIElement
	{
		/// <summary>Every element belongs to the one UI thread.</summary>
		public Dispatcher Dispatcher
		{
			get { return Threading.Dispatcher.ui_; }
		}

		/// <summary>Size on screen in pixels; set by the host.</summary>
		public Size RenderSize { get; set; }
	}

	public struct Size
	{
		public Size(double width, double height)
		{
			Width = width;
			Height = height;
		}

		public double Width { get; set; }
		public double Height { get; set; }
	}

	public struct Point
	{
		public Point(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }
		public double Y { get; set; }
	}

	public enum FlowDirection { LeftToRight }
}

namespace System.Windows.Interop
{
	public class SilverlightHost
	{
		public Settings Settings { get; } = new Settings();
	}

	public class Settings
	{
		/// <summary>Kept only; nothing draws a counter.</summary>
		public bool EnableFrameRateCounter { get; set; }
	}
}

namespace System.Windows.Threading
{
	public class Dispatcher
	{
		internal static readonly Dispatcher ui_ = new Dispatcher();
		readonly Collections.Generic.List<Action> queue_ = new Collections.Generic.List<Action>();

		/// <summary>Queues the action for the next RunQueued; any thread may call it.</summary>
		public void BeginInvoke(Action action)
		{
			lock (queue_)
				queue_.Add(action);
		}

		/// <summary>
		/// Called by the host between frames, on the game loop's thread: runs, in order, what was
		/// queued before this call. An exception goes to Application.UnhandledException and is
		/// rethrown unless a handler marks it handled.
		/// </summary>
		public void RunQueued()
		{
			Action[] actions;
			lock (queue_)
			{
				actions = queue_.ToArray();
				queue_.Clear();
			}
			foreach (var action in actions)
			{
				try
				{
					action();
				}
				catch (Exception e) when (Application.ReportUnhandled(e))
				{
				}
			}
		}
	}
}

namespace System.Windows.Input
{
	public enum TouchAction { Down = 1, Move = 2, Up = 3 }

	public class TouchDevice
	{
		public int Id { get; internal set; }
	}

	public class TouchPoint
	{
		public TouchPoint(int id, TouchAction action, Point position)
		{
			TouchDevice = new TouchDevice { Id = id };
			Action = action;
			Position = position;
		}

		public TouchAction Action { get; private set; }
		public Point Position { get; private set; }
		public TouchDevice TouchDevice { get; private set; }
	}

	public class TouchPointCollection : Collection<TouchPoint>
	{
	}

	public class TouchFrameEventArgs : EventArgs
	{
		readonly TouchPoint[] points_;

		public TouchFrameEventArgs(params TouchPoint[] points)
		{
			points_ = points;
		}

		/// <summary>
		/// The host gives positions on its one drawing surface, which fills the window, so they
		/// are the same relative to any element.
		/// </summary>
		public TouchPointCollection GetTouchPoints(UIElement relativeTo)
		{
			var points = new TouchPointCollection();
			foreach (var point in points_)
				points.Add(point);
			return points;
		}
	}

	public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

	public static class Touch
	{
		public static event TouchFrameEventHandler FrameReported;

		/// <summary>Called by the host with the touch points of one input frame.</summary>
		public static void ReportFrame(TouchFrameEventArgs e)
		{
			if (FrameReported != null)
				FrameReported(null, e);
		}
	}
}

namespace System.Windows.Navigation
{
	public enum NavigationMode { New = 0, Refresh = 3, Reset = 4 }

	public class NavigationEventArgs : EventArgs
	{
		public NavigationEventArgs(NavigationMode mode, object content, Uri uri)
		{
			NavigationMode = mode;
			Content = content;
			Uri = uri;
		}

		public NavigationMode NavigationMode { get; private set; }
		public object Content { get; private set; }
		public Uri Uri { get; private set; }
	}

	public class NavigationFailedEventArgs : EventArgs
	{
		public NavigationFailedEventArgs(Uri uri, Exception exception)
		{
			Uri = uri;
			Exception = exception;
		}

		public Uri Uri { get; private set; }
		public Exception Exception { get; private set; }
		public bool Handled { get; set; }
	}
}

namespace System.Windows.Markup
{
	public class XmlLanguage
	{
		XmlLanguage(string tag)
		{
			IetfLanguageTag = tag;
		}

		public string IetfLanguageTag { get; private set; }

		public static XmlLanguage GetLanguage(string ietfLanguageTag)
		{
			return new XmlLanguage(ietfLanguageTag);
		}
	}
}

namespace System.Windows.Controls
{
	/// <summary>The surface the game draws on (MainPage.xaml); the host sizes it.</summary>
	public class DrawingSurfaceBackgroundGrid : UIElement
	{
	}
}

// Named by `using` only.
namespace System.Windows.Media { internal static class NamespaceMarker { } }
namespace System.Windows.Resources { internal static class NamespaceMarker { } }
