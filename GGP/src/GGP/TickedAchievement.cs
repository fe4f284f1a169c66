/*
 * Base for achievements advanced by elapsed time; the default tick ignores dt.
 */
namespace GGP
{
	public class TickedAchievement : Achievement
	{
		public virtual void tick (float dt)
		{
		}
	}
}
