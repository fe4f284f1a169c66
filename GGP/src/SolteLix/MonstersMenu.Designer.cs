
namespace SolteLix
{
    public class MonstersMenu : CCLayer
    {
        public static MonstersMenu scene(MonstersMenu menu)
        {
            CCScene scene = CCScene.node();
            scene.addChild(menu);

            return menu;
        }

        public CCScene parentScene()
        {
            return (CCScene)Parent;
        }

        public virtual void prepareDestruction()
        {
        }

        new public static MonstersMenu node()
        {
            return (MonstersMenu)new MonstersMenu().init();
        }
    }
}
