// Stand-in for the WinRT async shapes as .NET for Windows Phone 8 shows them (Windows.Foundation:
// IAsyncAction, IAsyncOperation<T>, their Completed handlers, ErrorCode, GetResults), the interop
// helpers that turn a Task into one of them and await one (AsAsyncAction, GetAwaiter), and
// Windows.Graphics.Display.DisplayProperties. The async objects here wrap a Task.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
	public enum AsyncStatus { Completed = 1, Canceled, Error }

	public delegate void AsyncActionCompletedHandler(IAsyncAction asyncInfo, AsyncStatus asyncStatus);
	public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);

	public interface IAsyncAction
	{
		/// <summary>Called once the action ends; at once, on the setting thread, if it has already ended.</summary>
		AsyncActionCompletedHandler Completed { get; set; }
		/// <summary>The failure, or null.</summary>
		System.Exception ErrorCode { get; }
		void GetResults();
	}

	public interface IAsyncOperation<TResult>
	{
		AsyncOperationCompletedHandler<TResult> Completed { get; set; }
		System.Exception ErrorCode { get; }
		TResult GetResults();
	}
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
	/// <summary>Makes the async objects above from tasks.</summary>
	internal static class AsyncInfo
	{
		internal static IAsyncAction FromTask(Task task)
		{
			return new TaskAsyncInfo<object>(task, null);
		}

		internal static IAsyncOperation<T> FromTask<T>(Task<T> task)
		{
			return new TaskAsyncInfo<T>(task, task);
		}

		internal static IAsyncOperation<T> FromResult<T>(T result)
		{
			return FromTask(Task.FromResult(result));
		}
	}

	sealed class TaskAsyncInfo<T> : IAsyncAction, IAsyncOperation<T>
	{
		readonly Task task_;
		internal readonly Task<T> result_;
		AsyncActionCompletedHandler actionCompleted_;
		AsyncOperationCompletedHandler<T> operationCompleted_;

		internal TaskAsyncInfo(Task task, Task<T> result)
		{
			task_ = task;
			result_ = result;
		}

		AsyncStatus Status
		{
			get { return task_.IsFaulted ? AsyncStatus.Error : task_.IsCanceled ? AsyncStatus.Canceled : AsyncStatus.Completed; }
		}

		public Exception ErrorCode
		{
			get { return task_.Exception == null ? null : task_.Exception.InnerException; }
		}

		/// <summary>At once when the task has ended, so a handler's exception reaches the caller.</summary>
		void WhenDone(Action done)
		{
			if (task_.IsCompleted)
				done();
			else
				task_.ContinueWith(t => done(), TaskContinuationOptions.ExecuteSynchronously);
		}

		AsyncActionCompletedHandler IAsyncAction.Completed
		{
			get { return actionCompleted_; }
			set
			{
				actionCompleted_ = value;
				WhenDone(() => value(this, Status));
			}
		}

		AsyncOperationCompletedHandler<T> IAsyncOperation<T>.Completed
		{
			get { return operationCompleted_; }
			set
			{
				operationCompleted_ = value;
				WhenDone(() => value(this, Status));
			}
		}

		void IAsyncAction.GetResults()
		{
			task_.GetAwaiter().GetResult();
		}

		T IAsyncOperation<T>.GetResults()
		{
			return result_.GetAwaiter().GetResult();
		}
	}
}

namespace System
{
	public static class WindowsRuntimeSystemExtensions
	{
		public static IAsyncAction AsAsyncAction(this Task source)
		{
			return AsyncInfo.FromTask(source);
		}

		/// <summary>Lets `await` take an operation made by the stand-ins.</summary>
		public static TaskAwaiter<T> GetAwaiter<T>(this IAsyncOperation<T> source)
		{
			return ((TaskAsyncInfo<T>)source).result_.GetAwaiter();
		}
	}
}

namespace Windows.Graphics.Display
{
	public enum ResolutionScale { Scale100Percent = 100, Scale150Percent = 150 }

	[System.Flags]
	public enum DisplayOrientations { Landscape = 1, LandscapeFlipped = 4 }

	/// <summary>The host's screen: drawn 1:1 in landscape.</summary>
	public static class DisplayProperties
	{
		public static ResolutionScale ResolutionScale { get; } = ResolutionScale.Scale100Percent;
		public static DisplayOrientations CurrentOrientation { get; } = DisplayOrientations.Landscape;
	}
}

// Named by `using` only.
namespace Windows.Storage { internal static class NamespaceMarker { } }
namespace Windows.ApplicationModel { internal static class NamespaceMarker { } }
