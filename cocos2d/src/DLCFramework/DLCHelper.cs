/*
 * Refreshes DLC balances and purchases after a purchase prompt, on either the alert button or the
 * app becoming active; a flag lets only the first of these run and unregister the notification
 * observer.
 */
using System;


namespace DLCFramework
{
	internal class DLCHelper : NSObject, UIAlertViewDelegate
	{
		private static DLCHelper _instance;
		public static DLCHelper Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = (DLCHelper)new DLCHelper().init();
				}
				
				// Every read of Instance rearms the one-shot refresh.
				lock (_instance) {
					_instance.alreadyUpdated = false;
				}

				return _instance;
			}
		}
		
		public void applicationDidBecomeActive(System.Object o)
		{
			UpdateProducts();
		}
		
		#region UIAlertViewDelegate implementation
		
		public void alertView (UIAlertView alertView, int buttonIndex)
		{
			UpdateProducts();
		}
        
		#endregion
		
		bool alreadyUpdated = false;
		
		void UpdateProducts()
		{
			lock (this) {
				if (alreadyUpdated) {
					return;
				}
				
				alreadyUpdated = true;
			} 

			NSNotificationCenter.defaultCenter().removeObserver(this);
			DLCManager.Instance.UpdateBalances();
			DLCManager.Instance.UpdatePurchases();
		}
	}
}
