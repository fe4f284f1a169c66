// Stand-in for Box2D, the 2D physics library the game runs on (the b2* types), written from the
// game's call sites. It does only what the game uses: several worlds; static, kinematic and dynamic
// bodies that never rotate; axis-aligned boxes (the angle given to SetAsBox is always 0) and
// circles at the body origin; sensors and collision filters; gravity with semi-implicit Euler, in
// sub-steps; a dynamic box pushed out of static and kinematic boxes; contacts that begin and end
// with BeginContact/EndContact; QueryAABB. Debug draw, joints, manifolds and the solve callbacks
// are declared for the callers only: the game never draws, joins or solves with them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

// The game also imports these namespaces; they stay empty. A namespace with no type doesn't reach
// another assembly, so each holds one internal marker that callers can't see.
namespace Box2D.XNA { internal static class NamespaceMarker { } }
namespace Box2D.Collision.Shapes { internal static class NamespaceMarker { } }
namespace Box2D.Dynamics { internal static class NamespaceMarker { } }
namespace Box2D.Dynamics.Joints { internal static class NamespaceMarker { } }

namespace Box2D
{
	public enum b2BodyType { b2_staticBody, b2_kinematicBody, b2_dynamicBody }

	public class b2BodyDef
	{
		public b2BodyType type = b2BodyType.b2_staticBody;
		public Vector2 position;
	}

	public abstract class b2Shape
	{
		internal b2Shape Clone()
		{
			return (b2Shape)MemberwiseClone();
		}
	}

	/// <summary>
	/// A box given by its half sizes and its centre on the body; always axis-aligned.
	/// </summary>
	public class b2PolygonShape : b2Shape
	{
		internal Vector2 half_;
		internal Vector2 center_;

		public void SetAsBox(float hx, float hy)
		{
			SetAsBox(hx, hy, new Vector2(0f, 0f), 0f);
		}

		public void SetAsBox(float hx, float hy, Vector2 center, float angle)
		{
			half_ = new Vector2(hx, hy);
			center_ = center;
		}
	}

	/// <summary>
	/// A circle centred on the body origin.
	/// </summary>
	public class b2CircleShape : b2Shape
	{
		public float m_radius;
	}

	public struct b2Filter
	{
		public ushort categoryBits;
		public ushort maskBits;
		public short groupIndex;
	}

	public class b2FixtureDef
	{
		public b2Shape shape;
		public float density;
		public float friction = 0.2f;
		public bool isSensor;
	}

	public class b2Fixture
	{
		internal b2Body body_;
		internal b2Fixture next_;
		internal b2Shape shape_;
		internal float density_;
		internal float friction_;
		internal float restitution_;
		internal bool sensor_;
		internal b2Filter filter_ = new b2Filter { categoryBits = 1, maskBits = 0xFFFF };

		public b2Fixture GetNext() { return next_; }
		public b2Body GetBody() { return body_; }
		public void SetDensity(float density) { density_ = density; }
		public void SetFriction(float friction) { friction_ = friction; }
		public void SetRestitution(float restitution) { restitution_ = restitution; }
		public void SetFilterData(b2Filter filter) { filter_ = filter; }
		public b2Filter GetFilterData() { return filter_; }

		/// <summary>
		/// The world box of a box fixture, or the centre of a circle (lo = hi); returns the radius
		/// (0 for a box).
		/// </summary>
		internal float GetBox(out Vector2 lo, out Vector2 hi)
		{
			Vector2 p = body_.position_;
			b2PolygonShape box = shape_ as b2PolygonShape;
			if (box == null)
			{
				lo = p;
				hi = p;
				return ((b2CircleShape)shape_).m_radius;
			}
			lo = p + box.center_ - box.half_;
			hi = p + box.center_ + box.half_;
			return 0f;
		}

		internal bool IsSolidBox()
		{
			return !sensor_ && shape_ is b2PolygonShape;
		}

		/// <summary>
		/// Box2D's filter: a shared non-zero group decides alone (positive: always, negative:
		/// never); otherwise each category must be in the other's mask.
		/// </summary>
		internal bool ShouldCollide(b2Fixture other)
		{
			b2Filter a = filter_, b = other.filter_;
			if (a.groupIndex == b.groupIndex && a.groupIndex != 0)
			{
				return a.groupIndex > 0;
			}
			return (a.maskBits & b.categoryBits) != 0 && (a.categoryBits & b.maskBits) != 0;
		}
	}

	public class b2Body
	{
		internal b2World world_;
		internal b2BodyType type_;
		internal Vector2 position_;
		internal Vector2 velocity_;
		internal Vector2 localCenter_;
		internal float angle_;
		internal float mass_ = 1f;
		internal bool active_ = true;
		internal bool awake_ = true;
		internal b2Fixture fixtures_;
		internal object userData_;

		internal b2Body(b2World world, b2BodyDef def)
		{
			world_ = world;
			type_ = def.type;
			position_ = def.position;
		}

		/// <summary>
		/// The shape is copied; the new fixture heads the list, as in Box2D.
		/// </summary>
		public b2Fixture CreateFixture(b2FixtureDef def)
		{
			b2Fixture f = new b2Fixture();
			f.body_ = this;
			f.next_ = fixtures_;
			f.shape_ = def.shape.Clone();
			f.density_ = def.density;
			f.friction_ = def.friction;
			f.sensor_ = def.isSensor;
			fixtures_ = f;
			ResetMassData();
			return f;
		}

		/// <summary>
		/// Mass is the sum of density times area over the fixtures (1 when that is 0); the centre of
		/// mass is weighted the same way.
		/// </summary>
		public void ResetMassData()
		{
			float mass = 0f;
			Vector2 moment = new Vector2(0f, 0f);
			for (b2Fixture f = fixtures_; f != null; f = f.next_)
			{
				Vector2 lo, hi;
				float r = f.GetBox(out lo, out hi);
				float m = f.density_ * ((hi.X - lo.X) * (hi.Y - lo.Y) + (float)Math.PI * r * r);
				mass += m;
				moment += ((lo + hi) * 0.5f - position_) * m;
			}
			mass_ = mass > 0f ? mass : 1f;
			localCenter_ = mass > 0f ? moment * (1f / mass) : new Vector2(0f, 0f);
		}

		public b2Fixture GetFixtureList() { return fixtures_; }
		public void SetUserData(object data) { userData_ = data; }
		public object GetUserData() { return userData_; }
		public new b2BodyType GetType() { return type_; }

		/// <summary>
		/// Contacts the new type no longer allows end at the next Step.
		/// </summary>
		public void SetType(b2BodyType type) { type_ = type; }

		public Vector2 GetPosition() { return position_; }
		public Vector2 GetWorldCenter() { return position_ + localCenter_; }
		public Vector2 GetLinearVelocity() { return velocity_; }
		public void SetLinearVelocity(Vector2 v) { velocity_ = v; }

		/// <summary>
		/// The angle is kept for GetAngle only; shapes stay axis-aligned.
		/// </summary>
		public void SetTransform(Vector2 position, float angle)
		{
			position_ = position;
			angle_ = angle;
		}

		public float GetAngle() { return angle_; }

		/// <summary>
		/// Only a dynamic body takes impulses: v += J / m. Bodies don't rotate, so the point is not
		/// needed.
		/// </summary>
		public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
		{
			if (type_ == b2BodyType.b2_dynamicBody)
			{
				velocity_ += impulse * (1f / mass_);
			}
		}

		/// <summary>
		/// An inactive body is out of the world: its contacts end now, new ones wait for it to be
		/// active again.
		/// </summary>
		public void SetActive(bool flag)
		{
			bool wasActive = active_;
			active_ = flag;
			if (wasActive && !flag)
			{
				world_.EndContacts(this);
			}
		}

		// Bodies never sleep.
		public void SetAwake(bool flag) { awake_ = flag; }
		public bool IsAwake() { return awake_; }

		// Bodies never rotate, so the angular settings have nothing to act on.
		public void SetAngularVelocity(float omega) { }
		public void SetAngularDamping(float damping) { }
		public void SetFixedRotation(bool flag) { }
	}

	/// <summary>
	/// One touching fixture pair: the same object from BeginContact to EndContact.
	/// </summary>
	public class b2Contact
	{
		internal b2Fixture fixtureA_;
		internal b2Fixture fixtureB_;
		internal bool touching_;
		internal Vector2 normal_;

		internal b2Contact(b2Fixture a, b2Fixture b)
		{
			fixtureA_ = a;
			fixtureB_ = b;
		}

		public b2Fixture GetFixtureA() { return fixtureA_; }
		public b2Fixture GetFixtureB() { return fixtureB_; }
		public bool IsTouching() { return touching_; }

		/// <summary>
		/// Fills only the normal: the unit vector from A to B at the last step.
		/// </summary>
		public void GetWorldManifold(b2WorldManifold manifold)
		{
			manifold.normal = normal_;
		}
	}

	public class b2WorldManifold
	{
		public Vector2 normal;
	}

	public class b2Manifold { }
	public class b2ContactImpulse { }
	public class b2Joint { }

	public struct b2AABB
	{
		public Vector2 lowerBound;
		public Vector2 upperBound;
	}

	public interface b2ContactListener
	{
		void BeginContact(b2Contact contact);
		void EndContact(b2Contact contact);
		void PreSolve(b2Contact contact, b2Manifold oldManifold);
		void PostSolve(b2Contact contact, b2ContactImpulse impulse);
	}

	public interface b2DestructionListener
	{
		void SayGoodbye(b2Joint joint);
		void SayGoodbye(b2Fixture fixture);
	}

	public interface b2QueryCallback
	{
		bool ReportFixture(b2Fixture fixture);
	}

	/// <summary>
	/// Box2D's scratch allocator; here plain objects.
	/// </summary>
	public static class b2LocalAllocator
	{
		public static T Allocate<T>() where T : new()
		{
			return new T();
		}

		public static void Free<T>(ref T obj)
		{
			obj = default(T);
		}
	}

	public class b2Color { }

	public static class b2Draw
	{
		public const uint e_shapeBit = 0x1;
		public const uint e_jointBit = 0x2;
	}

	public enum DrawFlags : uint { e_jointBit = 0x2, e_pairBit = 0x8 }

	/// <summary>
	/// Debug drawing; no world calls it here.
	/// </summary>
	public abstract class b2DebugDraw
	{
		public abstract uint GetFlags();
		public abstract void DrawCircle(Vector2 center, float radius, b2Color color);
		public abstract void DrawSolidCircle(Vector2 center, float radius, Vector2 axis, b2Color color);
		public abstract void DrawSegment(Vector2 p1, Vector2 p2, b2Color color);
		public abstract void DrawPolygon(Vector2[] vertices, int vertexCount, b2Color color);
		public abstract void DrawSolidPolygon(Vector2[] vertices, int vertexCount, b2Color color);
	}

	public class b2World
	{
		// Shapes within this gap touch (Box2D's polygon skin); a push leaves half of it between them.
		const float Skin = 0.01f;
		// The most a body moves in one sub-step, so a fast fall can't pass through a thin platform.
		const float MaxMove = 0.1f;

		protected Vector2 gravity_;
		protected List<b2Body> bodies_ = new List<b2Body>();
		protected Dictionary<(b2Fixture, b2Fixture), b2Contact> contacts_ = new Dictionary<(b2Fixture, b2Fixture), b2Contact>();
		protected b2ContactListener contactListener_;
		protected b2DestructionListener destructionListener_;

		/// <summary>
		/// Bodies never sleep, so doSleep changes nothing.
		/// </summary>
		public b2World(Vector2 gravity, bool doSleep)
		{
			gravity_ = gravity;
		}

		public Vector2 GetGravity() { return gravity_; }
		public void SetGravity(Vector2 gravity) { gravity_ = gravity; }
		public void SetContactListener(b2ContactListener listener) { contactListener_ = listener; }
		public void SetDestructionListener(b2DestructionListener listener) { destructionListener_ = listener; }

		// Fast bodies are always sub-stepped, and nothing is drawn.
		public void SetContinuousPhysics(bool flag) { }
		public void SetDebugDraw(b2DebugDraw debugDraw) { }

		public b2Body CreateBody(b2BodyDef def)
		{
			b2Body body = new b2Body(this, def);
			bodies_.Add(body);
			return body;
		}

		/// <summary>
		/// Its touching contacts end first, then the destruction listener hears of each fixture.
		/// </summary>
		public void DestroyBody(b2Body body)
		{
			EndContacts(body);
			for (b2Fixture f = body.fixtures_; f != null; f = f.next_)
			{
				destructionListener_?.SayGoodbye(f);
			}
			bodies_.Remove(body);
		}

		/// <summary>
		/// Moves the bodies by dt in sub-steps (the iteration counts are not needed), then begins and
		/// ends contacts.
		/// </summary>
		public void Step(float dt, int velocityIterations, int positionIterations)
		{
			float fastest = 0f;
			foreach (b2Body b in bodies_)
			{
				if (b.active_ && b.type_ != b2BodyType.b2_staticBody)
				{
					fastest = Math.Max(fastest, b.velocity_.Length() * dt);
				}
			}
			fastest += gravity_.Length() * dt * dt;
			int n = Math.Max(1, Math.Min(32, (int)Math.Ceiling(fastest / MaxMove)));
			float h = dt / n;
			for (int i = 0; i < n; i++)
			{
				// Semi-implicit Euler: gravity on dynamic bodies, then every moving body by its velocity.
				foreach (b2Body b in bodies_)
				{
					if (!b.active_ || b.type_ == b2BodyType.b2_staticBody)
					{
						continue;
					}
					if (b.type_ == b2BodyType.b2_dynamicBody)
					{
						b.velocity_ += gravity_ * h;
					}
					b.position_ += b.velocity_ * h;
				}
				foreach (b2Body b in bodies_)
				{
					if (b.active_ && b.type_ == b2BodyType.b2_dynamicBody)
					{
						PushOut(b);
					}
				}
			}
			UpdateContacts();
		}

		/// <summary>
		/// Pushes each solid box of a dynamic body out of the solid boxes of static and kinematic
		/// bodies.
		/// </summary>
		protected void PushOut(b2Body body)
		{
			foreach (b2Body other in bodies_)
			{
				if (!other.active_ || other.type_ == b2BodyType.b2_dynamicBody)
				{
					continue;
				}
				for (b2Fixture fa = body.fixtures_; fa != null; fa = fa.next_)
				{
					for (b2Fixture fb = other.fixtures_; fb != null; fb = fb.next_)
					{
						if (fa.IsSolidBox() && fb.IsSolidBox() && fa.ShouldCollide(fb))
						{
							PushOut(body, fa, other, fb);
						}
					}
				}
			}
		}

		/// <summary>
		/// Along the axis of least overlap: the body moves out to half the skin, and its velocity
		/// along the normal becomes the other body's (plus restitution above 1 m/s, as Box2D), with
		/// friction on the other axis up to mu times that change.
		/// </summary>
		protected void PushOut(b2Body body, b2Fixture fa, b2Body other, b2Fixture fb)
		{
			Vector2 alo, ahi, blo, bhi;
			fa.GetBox(out alo, out ahi);
			fb.GetBox(out blo, out bhi);
			float ox = Math.Min(ahi.X, bhi.X) - Math.Max(alo.X, blo.X) + Skin * 0.5f;
			float oy = Math.Min(ahi.Y, bhi.Y) - Math.Max(alo.Y, blo.Y) + Skin * 0.5f;
			if (ox <= 0f || oy <= 0f)
			{
				return;
			}
			Vector2 normal;
			if (ox < oy)
			{
				normal = new Vector2(alo.X + ahi.X < blo.X + bhi.X ? -1f : 1f, 0f);
			}
			else
			{
				normal = new Vector2(0f, alo.Y + ahi.Y < blo.Y + bhi.Y ? -1f : 1f);
			}
			body.position_ += normal * Math.Min(ox, oy);

			Vector2 rel = body.velocity_ - other.velocity_;
			float vn = Vector2.Dot(rel, normal);
			if (vn >= 0f)
			{
				return;
			}
			float e = -vn > 1f ? Math.Max(fa.restitution_, fb.restitution_) : 0f;
			float dv = -(1f + e) * vn;
			Vector2 tangent = new Vector2(normal.Y, -normal.X);
			float maxFriction = (float)Math.Sqrt(fa.friction_ * fb.friction_) * dv;
			float vt = Math.Max(-maxFriction, Math.Min(maxFriction, Vector2.Dot(rel, tangent)));
			body.velocity_ += normal * dv - tangent * vt;
		}

		/// <summary>
		/// A pair touches when one body is dynamic, both are active, the filters pass and the gap is
		/// at most the skin (sensors too). New pairs get BeginContact, lost ones EndContact.
		/// </summary>
		protected void UpdateContacts()
		{
			Dictionary<(b2Fixture, b2Fixture), b2Contact> now = new Dictionary<(b2Fixture, b2Fixture), b2Contact>();
			for (int i = 0; i < bodies_.Count; i++)
			{
				for (int j = i + 1; j < bodies_.Count; j++)
				{
					b2Body a = bodies_[i], b = bodies_[j];
					if (!a.active_ || !b.active_ || (a.type_ != b2BodyType.b2_dynamicBody && b.type_ != b2BodyType.b2_dynamicBody))
					{
						continue;
					}
					for (b2Fixture fa = a.fixtures_; fa != null; fa = fa.next_)
					{
						for (b2Fixture fb = b.fixtures_; fb != null; fb = fb.next_)
						{
							Vector2 normal;
							if (!fa.ShouldCollide(fb) || Separation(fa, fb, out normal) > Skin)
							{
								continue;
							}
							b2Contact c;
							if (!contacts_.TryGetValue((fa, fb), out c))
							{
								c = new b2Contact(fa, fb);
							}
							c.normal_ = normal;
							now[(fa, fb)] = c;
						}
					}
				}
			}
			Dictionary<(b2Fixture, b2Fixture), b2Contact> old = contacts_;
			contacts_ = now;
			foreach (b2Contact c in old.Values)
			{
				if (!now.ContainsKey((c.fixtureA_, c.fixtureB_)))
				{
					End(c);
				}
			}
			foreach (b2Contact c in new List<b2Contact>(now.Values))
			{
				if (!c.touching_)
				{
					c.touching_ = true;
					contactListener_?.BeginContact(c);
				}
			}
		}

		/// <summary>
		/// Ends at once every contact of the body (destroyed or turned inactive).
		/// </summary>
		internal void EndContacts(b2Body body)
		{
			List<b2Contact> ended = new List<b2Contact>();
			foreach (b2Contact c in contacts_.Values)
			{
				if (c.fixtureA_.body_ == body || c.fixtureB_.body_ == body)
				{
					ended.Add(c);
				}
			}
			foreach (b2Contact c in ended)
			{
				contacts_.Remove((c.fixtureA_, c.fixtureB_));
			}
			foreach (b2Contact c in ended)
			{
				End(c);
			}
		}

		protected void End(b2Contact c)
		{
			c.touching_ = false;
			contactListener_?.EndContact(c);
		}

		/// <summary>
		/// The gap between two fixtures (negative when they overlap) and the unit normal from A to B.
		/// Each is a box, or a circle seen as a point box with a radius.
		/// </summary>
		protected static float Separation(b2Fixture fa, b2Fixture fb, out Vector2 normal)
		{
			Vector2 alo, ahi, blo, bhi;
			float r = fa.GetBox(out alo, out ahi) + fb.GetBox(out blo, out bhi);
			float dx = Math.Max(blo.X - ahi.X, alo.X - bhi.X);
			float dy = Math.Max(blo.Y - ahi.Y, alo.Y - bhi.Y);
			float sx = blo.X + bhi.X < alo.X + ahi.X ? -1f : 1f;
			float sy = blo.Y + bhi.Y < alo.Y + ahi.Y ? -1f : 1f;
			if (dx > 0f || dy > 0f)
			{
				normal = new Vector2(Math.Max(dx, 0f) * sx, Math.Max(dy, 0f) * sy);
				float gap = normal.Length();
				normal = normal * (1f / gap);
				return gap - r;
			}
			normal = dx > dy ? new Vector2(sx, 0f) : new Vector2(0f, sy);
			return Math.Max(dx, dy) - r;
		}

		/// <summary>
		/// Reports each fixture of an active body whose box overlaps, until the callback returns
		/// false.
		/// </summary>
		public void QueryAABB(b2QueryCallback callback, b2AABB aabb)
		{
			foreach (b2Body b in new List<b2Body>(bodies_))
			{
				if (!b.active_)
				{
					continue;
				}
				for (b2Fixture f = b.fixtures_; f != null; f = f.next_)
				{
					Vector2 lo, hi;
					float r = f.GetBox(out lo, out hi);
					bool overlaps = lo.X - r <= aabb.upperBound.X && hi.X + r >= aabb.lowerBound.X && lo.Y - r <= aabb.upperBound.Y && hi.Y + r >= aabb.lowerBound.Y;
					if (overlaps && !callback.ReportFixture(f))
					{
						return;
					}
				}
			}
		}
	}
}
