/// <summary>
/// Holds two protected arrays; init only runs the base initializer and returns this.
/// </summary>
public class VisualsManager : NSObject
    {
        protected NSMutableArray _terminators;
        protected NSMutableArray _contents;

        public override object init()
        {
            base.init();
            return this;
        }
    }
