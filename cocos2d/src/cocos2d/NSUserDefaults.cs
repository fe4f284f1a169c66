/*
 * Reads and writes application settings in IsolatedStorageSettings.ApplicationSettings through one
 * shared instance. Setters store plain .NET values: NSNumber is unwrapped to its raw number and
 * NSMutableDictionary is converted to Dictionary<string, object>, and the getters convert these
 * back. Writes reach storage only when synchronize calls Save. Getters return null, false or 0
 * when a key is missing or holds a value of another type.
 */
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System;

namespace cocos2d
{
    public class NSUserDefaults : NSObject
    {
        static NSUserDefaults instance = new NSUserDefaults();

        /// <summary>
        /// Dispatches on the runtime type to a typed setObject; a value of any other type is
        /// ignored.
        /// </summary>
        public override void setValue(object value, string property)
        {
            if (value is NSNumber)
            {
                this.setObject((NSNumber)value, property);
            }
            else if (value is string)
            {
                this.setObject((string)value, property);
            }
            else if (value is NSMutableDictionary)
            {
                this.setObject((NSMutableDictionary)value, property);
            }	
        }

        [DebuggerStepThrough]
        public static NSUserDefaults standardUserDefaults()
        {
            return instance;
        }

        IsolatedStorageSettings appSettings;

        private NSUserDefaults()
        {
            appSettings = IsolatedStorageSettings.ApplicationSettings;
        }

        public void setBool(/* BOOL */ bool _saveData, string key)
        {
            appSettings[key] = _saveData;
        }

        public void setInteger(/* NSInteger */ int _saveData, string key)
        {
            appSettings[key] = _saveData;
        }

        public void setObject(NSMutableDictionary _saveData, string key)
        {
            // Stored as a plain dictionary; dictionaryForKey converts it back to
            // NSMutableDictionary.
            var _dict = _NSCollectionConverter.DictionaryWithNSDictionary(_saveData);
            appSettings[key] = _dict;
        }

        public void setObject(/* BOOL */ bool _saveData, string key)
        {
            appSettings[key] = _saveData;
        }

        public void setObject(NSNumber _saveData, string key)
        {
            // Storing the raw value lets numberForKey recognise it by its boxed type.
            appSettings[key] = _saveData._rawNumber;
        }

        public void setObject(string _saveData, string key)
        {
            appSettings[key] = _saveData;
        }

        public void setObject(Dictionary<string, object> data, string key)
        {
            appSettings[key] = data;
        }

        public void remove(string key)
        {
            appSettings.Remove(key);
        }

        public void removeObjectForKey(string key)
        {
            remove(key);
        }

        public void synchronize()
        {
            appSettings.Save();
        }

        public NSMutableDictionary dictionaryForKey(string key)
        {
            if (!appSettings.Contains(key))
            {
                return null;
            }
            // A key holding anything but Dictionary<string, object> reads as null, just as a
            // missing key does.
            var rawDictionary = appSettings[key] as Dictionary<string, object>;
            if (rawDictionary == null)
            {
                return null;
            }
            return _NSCollectionConverter.NSDictionaryWithDictionary(rawDictionary);
        }

        public T objectForKey<T>(string key)
            where T : class
        {
            if (!appSettings.Contains(key))
            {
                return null;
            }
            // as T turns a value of the wrong type into null, so callers cannot tell it apart from
            // a missing key.
            var value = appSettings[key] as T;
            return value;
        }

        /// <summary>
        /// A missing key or a value that is not a number gives false.
        /// </summary>
        public bool boolForKey(string key)
        {
            var result = numberForKey(key);
            if (result == null)
            {
                return false;
            }
            return result.boolValue();
        }

        public int integerForKey(string key)
        {
            var result = numberForKey(key);
            if (result == null)
            {
                return 0;
            }
            return result.intValue();
        }

        public string stringForKey(string key)
        {
            return objectForKey<string>(key);
        }

        public NSNumber numberForKey(string key)
        {
            if (!appSettings.Contains(key))
            {
                return null;
            }
            var rawNumber = appSettings[key];
            // Only int, long, float, double and bool are recognised. A string such as "1" gives
            // null, so integerForKey returns 0 for it.
            if (rawNumber is int)
            {
                return NSNumber.numberWithInt((int)rawNumber);
            }
            if (rawNumber is long)
            {
                return NSNumber.numberWithLong((long)rawNumber);
            }
            if (rawNumber is float)
            {
                return NSNumber.numberWithFloat((float)rawNumber);
            }
            if (rawNumber is double)
            {
                return NSNumber.numberWithDouble((double)rawNumber);
            }
            if (rawNumber is bool)
            {
                return NSNumber.numberWithBool((bool)rawNumber);
            }
            return null;
        }
    }
}
