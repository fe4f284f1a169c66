	/// <summary>
	/// Box2D contact listener that forwards begin and end contact events to the ContactManager
	/// given at construction; pre-solve and post-solve do nothing and are virtual so subclasses can
	/// add behaviour.
	/// </summary>
	public class MyContactListener : b2ContactListener
	{
		private ContactManager _mgr;

		public MyContactListener(ContactManager mgr)
		{
			this._mgr = mgr;
		}

		public void BeginContact(b2Contact contact)
		{
			this._mgr.beginContact(contact);
		}

		public void EndContact(b2Contact contact)
		{
			this._mgr.endContact(contact);
		}

		public virtual void PreSolve(b2Contact contact, b2Manifold oldManifold)
		{
		}

		public virtual void PostSolve(b2Contact contact, b2ContactImpulse impulse)
		{
		}
	}
