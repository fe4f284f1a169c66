/*
 * Counts elapsed time while a timer runs and completes the achievement once the accumulated time
 * exceeds the configured target. Notifications named in the configuration start, stop and reset
 * the timer, and each handler does nothing after completion. tick adds its delta only while
 * counting and while the game layer's pause system does not report time paused, updating progress
 * as current over target. Current time and the counting flag are saved and restored for incomplete
 * achievements.
 */
namespace GGP
{
	public class TimedAchievement : TickedAchievement
	{

		protected float _targetTime;
		protected float _currentTime;
		protected string _startEvent;
		protected string _stopEvent;
		protected string _resetEvent;
		protected bool _isTimeCounting;

		public void startTimer (NSNotification notification)
		{
			if (!_isComplete)
				_isTimeCounting = true;
		}

		public void stopTimer (NSNotification notification)
		{
			if (!_isComplete)
				_isTimeCounting = false;
		}

		public void reset (NSNotification notification)
		{
			if (!_isComplete) {
				_currentTime = 0.0f;
				_isTimeCounting = false;
			}
		}

		public override object initWithDictionary (NSDictionary data, string iid)
		{
			if (base.initWithDictionary (data, iid) != null) {
				// startTimerEvent is read without a null check, so the configuration is expected
				// to supply it.
				_startEvent = ((string)data.objectForKey<object> ("startTimerEvent")).retain ();
				NSNotificationCenter.defaultCenter ().addObserver (this, new SEL ("startTimer"), _startEvent, null);

				object stopEvent = data.objectForKey<object> ("stopTimerEvent");

				if (stopEvent != null) {
					_stopEvent = ((string)stopEvent).retain ();
					if (_stopEvent != null && !NSString.isEqualToString (_stopEvent, "")) {

						NSNotificationCenter.defaultCenter ().addObserver (this, new SEL ("stopTimer"), _stopEvent, null);
					}
				}

				object resetEvent = data.objectForKey<object> ("resetEvent");
				if (resetEvent != null) {
					_resetEvent = ((string)resetEvent).retain ();
					if (_resetEvent != null && !NSString.isEqualToString (_resetEvent, "")) {

						NSNotificationCenter.defaultCenter ().addObserver (this, new SEL ("reset"), _resetEvent, null);
					}
				}

				// The target is in the same units as the dt values later passed to tick.
				_targetTime = data.objectForKey<object> ("time").floatValue ();
				_isTimeCounting = false;
			}

			return this;
		}

		public override void dealloc ()
		{
			_stopEvent.release ();
			_resetEvent.release ();

			base.dealloc ();
		}

		public override void readState (NSDictionary state)
		{
			base.readState (state);
			if (!_isComplete) {
				_currentTime = state.objectForKey<object> ("currentTime").floatValue ();
				_isTimeCounting = state.objectForKey<object> ("isStarted").boolValue ();
				// For example 30 of a 60 target restores progress 0.5.
				_progress = _currentTime / _targetTime;
			} else {
				_progress = 1.0f;
			}
		}

		public override void saveState (NSMutableDictionary state)
		{
			base.saveState (state);
			if (!_isComplete) {
				state.setObject (NSNumber.numberWithFloat (_currentTime), "currentTime");
				state.setObject (NSNumber.numberWithInt (_isTimeCounting), "isStarted");
			}
		}

		public override void tick (float dt)
		{
			if (_isTimeCounting) {
				// A delta arriving while time is paused is dropped, not deferred.
				if (Manager.sharedManager ().GameLayer != null && Manager.sharedManager ().GameLayer.PauseSystem.IsTimePaused) {
					return;
				}
				
				_currentTime += dt;
				setProgress (_currentTime / _targetTime);

				// The comparison is strict: with target 60 and steps of 1.0, reaching exactly 60
				// does not complete; the next tick reaches 61 and completes, after setProgress has
				// received 61/60.
				if (_currentTime > _targetTime) {
					// Counting stops so later ticks cannot call achievementComplete again.
					_isTimeCounting = false;
					achievementComplete ();
				}
			}
		}
	}
}
