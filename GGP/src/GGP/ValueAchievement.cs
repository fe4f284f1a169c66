/*
 * Completes when a notification carries a value name equal to the configured one and a number at
 * or above the configured threshold. initWithDictionary reads name, event and threshold and
 * subscribes valueChanged to that event.
 */
namespace GGP
{
	public class ValueAchievement : Achievement
	{

		protected NSNumber _valueToReach;
		protected string _valueName;
		protected string _event;

		public void valueChanged (NSNotification notification)
		{
			if (!_isComplete && canUpdateAchievement ()) {
				NSDictionary info = notification.userInfo ();
				NSNumber valueToReach = (NSNumber)info.objectForKey<object> ("valueToReach");
				string valueName = (string)info.objectForKey<object> ("valueName");

				NSComparisonResult result = valueToReach.compare (_valueToReach);
				// compare yields ascending only when the notified number is below the threshold;
				// with threshold 10, a 9 is ignored while 10 or 12 completes.
				if (result != NSComparisonResult.NSOrderedAscending && NSString.isEqualToString (_valueName, valueName)) {
					achievementComplete ();
				}
			}
		}

		public override object initWithDictionary (NSDictionary data, string iid)
		{
			if (base.initWithDictionary (data, iid) != null) {
				_valueName = ((string)data.objectForKey<object> ("valueName")).retain ();
				_event = ((string)data.objectForKey<object> ("event")).retain ();

				NSNotificationCenter.defaultCenter ().addObserver (this, new SEL ("valueChanged"), _event, null);

				NSNumber valueToReach = (NSNumber)data.objectForKey<object> ("valueToReach");
				_valueToReach = valueToReach;
			}

			return this;
		}

		public override void dealloc ()
		{
			_event.release ();

			base.dealloc ();
		}
	}
}
