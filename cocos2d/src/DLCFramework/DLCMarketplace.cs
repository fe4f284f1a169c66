using System;

namespace DLCFramework
{
	/// <summary>
	/// DLCMarketplace provides a service for queueing actions back 
	/// on to the main game thread from Xbox LIVE threads.
	/// Use QueueAction() to schedule main thread actions.
	/// </summary>
	public class DLCMarketplace
	{
		/// <summary>
		/// Access the instance of DLCMarketplace.
		/// </summary>
		public static DLCMarketplace Instance = new DLCMarketplace();
		
		/// <summary>
		/// Queues the action ontothe main game thread. 
		/// Use this in situations when you want a call to be made from the main game thread.
		/// For example, Xbox LIVE tasks run on anonymous threads that clean up after completion.
		/// Any events that are triggered from Xbox LIVE threads and will update the UI thread
		/// must be sent to QueueAction to make them safe to operate in the main render thread.
		/// </summary>
		/// <param name='action'>
		/// The action to queue up on the main game's thread.
		/// </param>
		public void QueueAction(Action action)
		{
			// Forwards to the main-thread queue. The action runs later on that thread, not during
			// this call.
			XnaTaskQueue.RunOnMainThread(action);
		}
	}
}
