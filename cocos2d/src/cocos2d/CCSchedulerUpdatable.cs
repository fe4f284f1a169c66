/*
 * Contract with one method, update, taking a float step named dt.
 */
namespace Cocos2D
{
    public interface CCSchedulerUpdatable
	{
        void update(float dt);
	}
}
