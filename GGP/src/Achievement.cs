/*
 * Each Achievement tracks one achievement's progress, whether it is complete, and whether that
 * state still has to be reported, and factoryAlloc builds it by class name from a configuration
 * dictionary. The count and sum subclasses register for game notifications in initWithDictionary.
 * They turn each notification into a new ratio and pass it to setProgress, which only moves
 * progress forward and calls achievementComplete at 1.0. GKGameCenterSubmitter owns the instances:
 * it restores them with readState, persists them with saveState, and reports any whose submitted
 * flag was cleared. A completed achievement removes its notification observers, so it stops
 * receiving game events.
 */
using System;

public class Achievement : NSObject
{

        /// <summary>
        /// The linked GameKit object stays null until the submitter attaches one. While it is null,
        /// the submitter neither reports nor shows this achievement.
        /// </summary>
        public GKAchievement GkAchievement
        {
            get { return gkAchievement(); }
            set { setGkAchievement(value); }
        }

        public GKAchievement gkAchievement()
        { 
            return _gkAchievement;
        }
        public void setGkAchievement(GKAchievement gkAchievement)
        {
            _gkAchievement = gkAchievement;
        }

        /// <summary>
        /// This is the identifier given to initWithDictionary; it keys the achievement in the
        /// submitter's dictionary and in the saved state.
        /// </summary>
        public string GkId
        {
            get { return gkId(); }
        }

        public string gkId()
        {
            return _id;
        }

        /// <summary>
        /// False means progress changed since the last successful report. The submitter sets it
        /// back to true only when a report completes without error.
        /// </summary>
        public bool IsSubmited
        {
            get { return isSubmited(); }
            set { setIsSubmited(value); }
        }

        public bool isSubmited()
        {
            return _isSubmited;
        }
        public void setIsSubmited(bool isSubmited)
        {
            _isSubmited = isSubmited;

        }

        public string Text
        {
            get { return text(); }
        }

        public string text()
        {
            return _text;
        }

        public string ImageName
        {
            get { return imageName(); }
            set { setImageName(value); }
        }

        public string imageName()
        {
            return _imageName;
        }

        public void setImageName(string imageName)
        {
            _imageName = imageName;
        }

        /// <summary>
        /// Read from the "submitProgress" config entry; when false, the submitter reports only
        /// progress at or near completion.
        /// </summary>
        public bool AllowIntermediateProgress
        {
            get { return allowIntermediateProgress(); }
        }

        public bool allowIntermediateProgress()
        {
            return _allowIntermediateProgress;
        }

        public void achievementComplete()
        {
            // The guard makes completion a one-time event, so later calls neither log nor report
            // again.
            if (_isComplete == false)
            {
                _isComplete = true;
                _progress = 1.0f;
                // Clearing the flag queues the 100 percent state for the next resubmitAchievements
                // pass.
                _isSubmited = false;

                FlurryAPI.logEvent("Achievement Complete", NSDictionary.dictionaryWithObject(GkId, "id"));
                //remove observer for this achievement
                NSNotificationCenter.defaultCenter().removeObserver(this);
                // Reports completion at once through the submitter, independently of the queued
                // resubmit.
                GKGameCenterSubmitter.sharedGKGameCenterSubmitter().showPopup(GkId);
            }
        }

        public float progress()
        {
            return _progress;
        }

        public void setProgress(float progress)
        {
            // Input is clamped into 0..1 first, and progress only rises. With _progress at 0.4, a
            // call with 0.3 is ignored, 0.7 is stored and clears the submitted flag, and 1.5
            // becomes 1.0 and completes the achievement. Calls after completion change nothing.
            progress = (float)StdC.clampf(progress, 0.0f, 1.0f);
            if (_isComplete == false && _progress < progress)
            {
                _progress = progress;
                _isSubmited = false;

                if (_progress >= 1.0f)
                {
                    achievementComplete();
                }
            }
        }

        public float Progress
        {
            get { return progress(); }
            set { setProgress(value); }
        }


        /// <summary>
        /// Resolves the class named in the config's "class" entry and initializes an instance of
        /// it. An unknown name yields null, which the submitter skips.
        /// </summary>
        public new static object factoryAlloc(string type, string iid, NSDictionary data)
        {
            System.Type achievementClass = NSObject.NSClassFromString(type);
            if (achievementClass == null)
                return null;
            return ((Achievement)ObjectRTTID.alloc(achievementClass)).initWithDictionary(data, iid);
        }

        public new virtual object initWithDictionary(NSDictionary data, string iid)
        {
            if (init() != null)
            {
                _id = ((string)iid).retain();
                _data = ((NSDictionary)data).retain();
                // The submitted flag starts true, so a fresh achievement is not reported until its
                // progress changes or saved state says otherwise.
                _isSubmited = true;
                _isComplete = false;
                _allowIntermediateProgress = false;
                _customNotificationTest = null;
                _allowIntermediateProgress = data.objectForKey<object>("submitProgress").boolValue();
                // Display text is the localized "name" entry; when GET_TEXT yields null, the
                // identifier is used instead.
                _text = ((string)@global.GET_TEXT(((string)data.objectForKey<object>("name")))).retain();
                if (_text == null)
                {
                    _text = ((string)_id).retain();
                }
                // An empty or missing "customTest" leaves no selector, so customNotificationTest
                // accepts every notification; otherwise the named method, such as is3x1, must
                // approve each one.
                string customTest = ((string)data.objectForKey<object>("customTest"));
                if (customTest != null && !customTest.isEqualToString(""))
                {
                    _customNotificationTest = NSObject.NSSelectorFromString(customTest);
                }
                // The image name defaults to the identifier; initAchievementData later replaces it
                // with the raw "name" parameter.
                ImageName = _id;
            }
            return this;
        }

        public override void dealloc()
        {
            _id.release();
            _data.release();
            _text.release();
            GkAchievement = null;
            ImageName = null;
            // Observers are removed here as well, because an achievement that never completed
            // still holds its registrations.
            NSNotificationCenter.defaultCenter().removeObserver(this);
            base.dealloc();
        }

        public virtual void readState(NSDictionary state)
        {
            // Restores the completion and submitted flags. Completion forces progress to 1, so the
            // achievement cannot be raised or completed again. Progress of incomplete achievements
            // is left to the subclasses.
            _isComplete = state.objectForKey<object>("complete").boolValue();
            _isSubmited = state.objectForKey<object>("submited").boolValue();

            if (_isComplete)
            {
                _progress = 1.0f;
            }
            //this value is derived and only needed for certain achievements. -2 indicates nothing.
            NSNumber customValue = (NSNumber)state.objectForKey<object>("customValue");
            if (customValue != null)
            {
                // When the key is absent, the value set in initWithDictionary is kept; the count
                // and sum subclasses set it to -2.
                _customValue = (int)customValue.intValue();
            }
        }

        public virtual void saveState(NSMutableDictionary state)
        {
            // Clearing first drops keys from an earlier save, such as a currentCount saved before
            // completion. Subclasses therefore add their keys only after calling this.
            state.removeAllObjects();

            state.setObject(NSNumber.numberWithBool(_isComplete), "complete");
            state.setObject(NSNumber.numberWithBool(_isSubmited), "submited");
            state.setObject(NSNumber.numberWithInt(_customValue), "customValue");
        }

        public bool canUpdateAchievement()
        {
            // Delegates to the shared submitter, which asks its data source whether achievements
            // are enabled; the subclasses check this before each update.
            return GKGameCenterSubmitter.sharedGKGameCenterSubmitter().canUpdateAchievements();
        }

        public bool customNotificationTest(NSNotification notification)
        {
            // With no custom test, every notification counts. Otherwise the stored selector is
            // performed on this object with the notification, and its returned number is read as a
            // boolean.
            if (_customNotificationTest != null)
            {
                return ObjectRTTID.performSelector(this, _customNotificationTest, notification).boolValue();
            }
            return true;
        }

        /// <summary>
        /// Custom test that passes when the notification's "killCount" is above 2, so 3 kills pass
        /// and 2 fail; a missing count fails.
        /// </summary>
        public NSValue is3x1(NSNotification notification)
        {
            NSNumber killCount = (NSNumber)notification.UserInfo.objectForKey<object>("killCount");
            if (killCount == null)
            {			// no number found
                return NSNumber.numberWithBool(false);
            }
            bool is3x1 = (((int)killCount.intValue()) > 2);
            return NSNumber.numberWithBool(is3x1);
        }

        /// <summary>
        /// Same as is3x1 but with a threshold above 4: 5 kills pass and 4 fail.
        /// </summary>
        public NSValue is5x1(NSNotification notification)
        {
            NSNumber killCount = (NSNumber)notification.UserInfo.objectForKey<object>("killCount");
            if (killCount == null)
            {			// no number found
                return NSNumber.numberWithBool(false);
            }
            bool is5x1 = (((int)killCount.intValue()) > 4);
            return NSNumber.numberWithBool(is5x1);
        }

        /// <summary>
        /// Returns the "type" number from the notification's user info, or null when it has none.
        /// </summary>
        public NSNumber getValidTransationType(NSNotification notification, string context)
        {
            NSNumber type = (NSNumber)notification.UserInfo.objectForKey<object>("type");
            if (type == null)
            {
                return null;
            }
            return type;
        }

        protected string _id;

        protected NSDictionary _data; //config data

        protected GKAchievement _gkAchievement;

        /// <summary>
        /// Set once by achievementComplete or restored by readState; while true, it blocks any
        /// further progress change.
        /// </summary>
        protected  bool _isComplete;

        protected bool _isSubmited;

        /// <summary>
        /// A ratio that setProgress keeps within 0..1; the subclasses recompute it directly from
        /// their counters in readState.
        /// </summary>
        protected float _progress;

        protected string _text;

        protected bool _allowIntermediateProgress;

        protected SEL _customNotificationTest;//custom test for validating completion
        protected int _customValue;//made accessible for GC debugging does not correspond to a valid for all achievements

        protected string _imageName;
}

/// <summary>
/// Counts occurrences of one configured notification and completes when the count reaches the
/// "count" target. Optional reset notifications zero the counter.
/// </summary>
public class SimpleCountAchievement : Achievement
{
  
        public void count(NSNotification notification)
        {
            // The notification is ignored while achievements are disabled or when the custom test
            // rejects it.
            if (!canUpdateAchievement() || !customNotificationTest(notification))
            {
                return;
            }
            if (!_isComplete)
            {
                _currentCount++;
                // Progress is the ratio of events to target: with a target of 5, the third event
                // sets 0.6 and the fifth sets 1.0, which completes the achievement.
                Progress = (float)_currentCount / (float)_targetCount;
            }
        }

        public void reset(NSNotification notification)
        {
            // Only the counter is zeroed and _progress keeps its value. Because setProgress only
            // raises it, progress stays put until the new ratio exceeds the old one: with target 5
            // and a reset at 3 (0.6), the next change comes on the fourth event.
            if (!_isComplete)
            {
                _currentCount = 0;
            }
        }

        public override object initWithDictionary(NSDictionary data, string iid)
        {
            if (base.initWithDictionary(data, iid) != null)
            {
                _currentCount = 0;

                _event = ((string)data.objectForKey<object>("event")).retain();
                // Registers count for the configured event; notifications arrive until
                // achievementComplete or dealloc removes the observer.
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("count"), _event, null);

                string resetEvent1 = (string)data.objectForKey<object>("resetEvent1");
                if (resetEvent1 != null)
                {
                    _resetEvent1 = resetEvent1.retain();
                    // Reset events are optional; a missing or empty name registers nothing.
                    if (_resetEvent1 != null && !_resetEvent1.isEqualToString(""))
                    {
                        NSNotificationCenter.defaultCenter().addObserver(this, new SEL("reset"), _resetEvent1, null);
                    }
                }

                string resetEvent2 = (string)data.objectForKey<object>("resetEvent2");
                if (resetEvent2 != null)
                {
                    _resetEvent2 = resetEvent2.retain();
                    if (_resetEvent2 != null && !_resetEvent2.isEqualToString(""))
                    {
                        NSNotificationCenter.defaultCenter().addObserver(this, new SEL("reset"), _resetEvent2, null);
                    }
                }

                // The target count from config is the divisor for every progress ratio.
                _targetCount = data.objectForKey<object>("count").intValue();

                // -2 marks that this type keeps no custom value.
                _customValue = -2;
            }
            return this;
        }

        public override void dealloc()
        {
            _event.release();
            _resetEvent1.release();
            _resetEvent2.release();
            base.dealloc();
        }
        public override void readState(NSDictionary state)
        {
            base.readState(state);
            // For an incomplete achievement, the counter and progress are restored directly,
            // bypassing setProgress, so restoring triggers no completion. For example, a saved
            // currentCount of 2 with a target of 8 gives 0.25.
            if (!_isComplete)
            {
                _currentCount = state.objectForKey<object>("currentCount").intValue();
                _progress = (float)_currentCount / (float)_targetCount;
            }
            else
            {
                _progress = 1.0f;
            }
        }
        public override void saveState(NSMutableDictionary state)
        {
            base.saveState(state);
            // The counter is written only while the achievement is incomplete; after completion,
            // the base save holds everything needed.
            if (!_isComplete)
            {
                state.setObject(NSNumber.numberWithInt(_currentCount), "currentCount");
            }
        }

        protected int _currentCount;

        protected int _targetCount;

        protected String _event;
        protected String _resetEvent1;
        protected String _resetEvent2;
}

/// <summary>
/// Works like the count achievement, but each notification adds the integer in its "value"
/// user-info entry instead of 1.
/// </summary>
public class SimpleSumAchievement : Achievement
{
        //this is an example on how count achievements can be set up

        public void sum(NSNotification notification)
        {
            if (!canUpdateAchievement() || !customNotificationTest(notification))
            {
                return;
            }
            if (!_isComplete)
            {
                // Example: with a target of 100, values of 30 then 50 give 0.3 and then 0.8. A
                // negative value lowers the sum but not progress, since setProgress never moves
                // backward.
                int change = notification.userInfo().objectForKey<object>("value").intValue();
                _currentCount += change;
                Progress = (float)_currentCount / (float)_targetCount;
            }
        }

        public void reset(NSNotification notification)
        {
            // Same reset rule as the count achievement: only the sum is zeroed.
            if (!_isComplete)
            {
                _currentCount = 0;
            }
        }

        public override object initWithDictionary(NSDictionary data, string iid)
        {
            if (base.initWithDictionary(data, iid) != null)
            {
                _event = ((string)data.objectForKey<object>("event")).retain();
                // Registers sum for the configured event.
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("sum"), _event, null);

                string resetEvent1 = (string)data.objectForKey<object>("resetEvent1");
                if (resetEvent1 != null)
                {
                    _resetEvent1 = resetEvent1.retain();
                    if (_resetEvent1 != null && !_resetEvent1.isEqualToString(""))
                    {
                        NSNotificationCenter.defaultCenter().addObserver(this, new SEL("reset"), _resetEvent1, null);
                    }
                }

                string resetEvent2 = (string)data.objectForKey<object>("resetEvent2");
                if (resetEvent2 != null)
                {
                    _resetEvent2 = resetEvent2.retain();
                    if (_resetEvent2 != null && !_resetEvent2.isEqualToString(""))
                    {
                        NSNotificationCenter.defaultCenter().addObserver(this, new SEL("reset"), _resetEvent2, null);
                    }
                }
                _targetCount = data.objectForKey<object>("count").intValue();
                _customValue = -2;
                _currentCount = 0;
            }
            return this;
        }

        public override void dealloc()
        {
            _event.release();
            _resetEvent1.release();
            _resetEvent2.release();

            base.dealloc();
        }

        public override void readState(NSDictionary state)
        {
            base.readState(state);
            // Restores the sum and progress the same way as the count achievement, without going
            // through setProgress.
            if (!_isComplete)
            {
                _currentCount = state.objectForKey<object>("currentCount").intValue();
                _progress = (float)_currentCount / (float)_targetCount;
            }
            else
            {
                _progress = 1.0f;
            }
        }

        public override void saveState(NSMutableDictionary state)
        {
            base.saveState(state);
            if (!_isComplete)
            {
                state.setObject(NSNumber.numberWithInt(_currentCount), "currentCount");
            }

        }

        protected int _currentCount;

        protected int _targetCount;

        protected String _event;
        protected String _resetEvent1;
        protected String _resetEvent2;
}
