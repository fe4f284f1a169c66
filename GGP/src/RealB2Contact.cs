/*
 * Wraps one Box2D contact as seen from one of its two fixtures. The source side is the fixture and
 * physics object that own the record; the target side is the other fixture and its body's object.
 * setContactForFixtureA and setContactForFixtureB fill these fields from either side of a
 * b2Contact, and two records can be linked as brothers so each can reach the other. clean resets
 * every field and unlinks the brother, and init calls it, so a record starts empty.
 */
using System;

	public class RealB2Contact : NSObject
	{
		protected b2Contact _b2Contact;

		/// <summary>
		/// Holds whatever was last passed to setIsTouching; nothing here reads the b2Contact to
		/// update it.
		/// </summary>
		protected bool _lastIsTouching;

		protected PhysicsObject _obj;

		protected b2Fixture _targetFixture;

		protected PhysicsObject _targetObj;

		protected uint _touchStartTick;

		protected bool _requireInversion;

		protected b2Fixture _sourceFixture;

		/// <summary>
		/// Holds the target body's linear speed when the contact was set, not a Box2D impulse.
		/// </summary>
		protected float _initialImpulse;

		/// <summary>
		/// Two-way link: bindToBrotherContact sets both sides and clean clears both.
		/// </summary>
		protected RealB2Contact _brotherContact;

		protected object _userData;

		protected int _tag;

		public b2Contact Contact
		{
			get
			{
				return contact();
			}
		}

		public b2Contact contact()
		{
			return this._b2Contact;
		}

		public PhysicsObject Object
		{
			get
			{
				return @object();
			}
		}

		public PhysicsObject @object()
		{
			return this._obj;
		}

		public b2Fixture TargetFixture
		{
			get
			{
				return targetFixture();
			}
		}

		public b2Fixture targetFixture()
		{
			return this._targetFixture;
		}

		public PhysicsObject TargetObj
		{
			get
			{
				return targetObj();
			}
		}

		public PhysicsObject targetObj()
		{
			return this._targetObj;
		}

		public bool IsTouching
		{
			get
			{
				return isTouching();
			}
			set
			{
				setIsTouching(value);
			}
		}

		public bool isTouching()
		{
			return this._lastIsTouching;
		}

		public RealB2Contact BrotherContact
		{
			get
			{
				return brotherContact();
			}
		}

		public RealB2Contact brotherContact()
		{
			return this._brotherContact;
		}

		public object UserData
		{
			get
			{
				return userData();
			}
			set
			{
				setUserData(value);
			}
		}

		public object userData()
		{
			return this._userData;
		}

		public void setUserData(object userData)
		{
			this._userData = userData;
		}

		public int Tag
		{
			get
			{
				return tag();
			}
			set
			{
				setTag(value);
			}
		}

		public int tag()
		{
			return this._tag;
		}

		public void setTag(int tag)
		{
			this._tag = tag;
		}

		public bool RequireInversion
		{
			get
			{
				return requireInversion();
			}
			set
			{
				setRequireInversion(value);
			}
		}

		public bool requireInversion()
		{
			return this._requireInversion;
		}

		public void setRequireInversion(bool requireInversion)
		{
			this._requireInversion = requireInversion;
		}

		public b2Fixture SourceFixture
		{
			get
			{
				return sourceFixture();
			}
		}

		public b2Fixture sourceFixture()
		{
			return this._sourceFixture;
		}

		public float InitialImpulse
		{
			get
			{
				return initialImpulse();
			}
		}

		public virtual float initialImpulse()
		{
			return this._initialImpulse;
		}

		public void setIsTouching(bool touching)
		{
			this._lastIsTouching = touching;
		}

		public void clean()
		{
			this._b2Contact = null;
			this._obj = null;
			this._targetFixture = null;
			this._targetObj = null;
			this._lastIsTouching = false;
			this._requireInversion = false;
			this._sourceFixture = null;
			this._initialImpulse = 0f;
			// The brother's back link is cleared first so it does not keep pointing at a cleared
			// record.
			if (this._brotherContact != null)
			{
				this._brotherContact._brotherContact = null;
			}
			this._brotherContact = null;
			this._userData = 0;
			this._tag = 0;
		}

		public override object init()
		{
			if (base.init() != null)
			{
				this.clean();
			}
			return this;
		}

		public override void dealloc()
		{
			base.dealloc();
		}

		/// <summary>
		/// Links the two records to each other in one call.
		/// </summary>
		public void bindToBrotherContact(RealB2Contact contact)
		{
			this._brotherContact = contact;
			contact._brotherContact = this;
		}

		public bool setContactForFixtureA(b2Contact contact)
		{
			this._b2Contact = contact;
			// Body user data must be a PhysicsObject or null; any other type makes the cast throw
			// InvalidCastException.
			this._obj = (PhysicsObject)contact.GetFixtureA().GetBody().GetUserData();
			this._targetFixture = contact.GetFixtureB();
			this._targetObj = (PhysicsObject)this._targetFixture.GetBody().GetUserData();
			this._sourceFixture = contact.GetFixtureA();
			// Speed is the length of the target body's velocity, for example (3, 4) gives 5.
			this._initialImpulse = this._targetFixture.GetBody().GetLinearVelocity().Length();
			return true;
		}

		/// <summary>
		/// Mirror of setContactForFixtureA with fixtures A and B swapped; both always return true.
		/// </summary>
		public bool setContactForFixtureB(b2Contact contact)
		{
			this._b2Contact = contact;
			this._obj = (PhysicsObject)contact.GetFixtureB().GetBody().GetUserData();
			this._targetFixture = contact.GetFixtureA();
			this._targetObj = (PhysicsObject)this._targetFixture.GetBody().GetUserData();
			this._sourceFixture = contact.GetFixtureB();
			this._initialImpulse = this._targetFixture.GetBody().GetLinearVelocity().Length();
			return true;
		}

		public void updateInitialImpulse()
		{
		}
	}
