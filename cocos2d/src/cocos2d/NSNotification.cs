/*
 * Carries a notification's name, sender object and user-info dictionary. They are set once by the
 * constructor and exposed both through methods and through matching read-only properties.
 */
using System;

namespace cocos2d
{
    public class NSNotification : NSObject
    {
        /// <summary>
        /// No argument is checked, so any of the three may be null.
        /// </summary>
        public NSNotification(string name, object @object, NSDictionary userInfo)
        {
            _name = name;
            _object = @object;
            _userInfo = userInfo;
        }

        private string _name;

        public string name()
        {
            return _name;
        }

        private Object _object;

        public Object @object()
        {
            return _object;
        }

        private NSDictionary _userInfo;

        public NSDictionary userInfo()
        {
            return _userInfo;
        }

        public NSDictionary UserInfo
        {
            get { return _userInfo; }
        }

        public Object Object
        {
            get { return _object; }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
