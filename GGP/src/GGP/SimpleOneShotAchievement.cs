/*
 * Completes a one-shot achievement when a success notification arrives after a start notification,
 * unless a disable notification has cleared the started flag first. initWithDictionary reads the
 * three event names from the configuration dictionary and subscribes the matching handlers through
 * the default notification center. With no startEvent key the achievement counts as started from
 * the outset. The started flag is saved and restored only while the achievement is incomplete.
 */
namespace GGP
{
	public class SimpleOneShotAchievement : Achievement
	{

		protected string _startEvent;
		protected string _successEvent;
		protected string _disableEvent;
		protected bool _isStarted;

		public void start (NSNotification notification)
		{
			_isStarted = true;
		}

		public void successEvent (NSNotification notification)
		{
			// Both base-class gates must pass before the started and complete flags are even
			// looked at.
			if (!canUpdateAchievement () || !customNotificationTest (notification))
				return;
			if (_isStarted && !_isComplete) {
				achievementComplete ();
			}
		}

		public void disableEvent (NSNotification notification)
		{
			// After completion a disable notification changes nothing.
			if (!_isComplete) {
				_isStarted = false;
			}
		}

		public override object initWithDictionary (NSDictionary data, string iid)
		{
			if (base.initWithDictionary (data, iid) != null) {
				_isStarted = false;

				object startEvent = data.objectForKey<object> ("startEvent");
				// Without a startEvent key no start observer is added and the else branch arms the
				// achievement at once.
				if (startEvent != null) {
					_startEvent = ((string)startEvent).retain ();
					NSNotificationCenter.defaultCenter ().addObserver (this, new SEL ("start"), _startEvent, null);
				} else
					_isStarted = true;

				object successEvent = data.objectForKey<object> ("event");
				if (successEvent != null) {
					_successEvent = ((string)successEvent).retain ();
					// An empty event name registers no observer.
					if (_successEvent != null && !NSString.isEqualToString (_successEvent, "")) {
						NSNotificationCenter.defaultCenter ().addObserver (this, new SEL ("successEvent"), _successEvent, null);
					}
				}

				object disableEvent = data.objectForKey<object> ("disableEvent");

				if (disableEvent != null) {
					_disableEvent = ((string)disableEvent).retain ();
					if (_disableEvent != null && !NSString.isEqualToString (_disableEvent, "")) {
						NSNotificationCenter.defaultCenter ().addObserver (this, new SEL ("disableEvent"), _disableEvent, null);
					}
				}
			}

			return this;
		}

		public override void dealloc ()
		{
			_startEvent.release ();
			_successEvent.release ();
			_disableEvent.release ();

			base.dealloc ();
		}

		public override void readState (NSDictionary state)
		{
			base.readState (state);
			// A completed achievement ignores wasStarted and has its progress forced to full.
			if (!_isComplete) {
				if (state.objectForKey<object> ("wasStarted") != null) {
					// If wasStarted is absent, _isStarted keeps the value set during
					// initialisation.
					_isStarted = (state.objectForKey<object> ("wasStarted")).boolValue ();
				}
			} else {
				_progress = 1.0f;
			}
		}

		public override void saveState (NSMutableDictionary state)
		{
			base.saveState (state);
			if (!_isComplete) {
				state.setObject (NSNumber.numberWithBool (_isStarted), "wasStarted");
			}
		}
	}
}
