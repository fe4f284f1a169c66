/*
 * A Box2D destruction listener whose joint and fixture callbacks both do nothing.
 */
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;

public class MyDestructionListener : b2DestructionListener
{
    public void SayGoodbye(b2Joint joint)
    {
    }

    public void SayGoodbye(b2Fixture fixture)
    {
    }
}
