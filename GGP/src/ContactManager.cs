/*
 * Tracks physics contacts by wrapping each b2Contact in RealB2Contact records held in _contacts,
 * and tells the game objects involved when touching starts and stops. beginContact can create two
 * linked records for one contact, one per fixture side. endContact finalizes the first record that
 * wraps the ended contact, together with its brother. tickContacts is meant to run once per step.
 * It compares each record's stored touching flag with the contact's live state and adds the record
 * to its object or removes it on each change. init gives a MyContactListener this manager, and
 * listener() exposes it.
 */
using System;

using Cocos2D;
using Microsoft.Xna.Framework;


public class ContactManager : NSObject
{
    protected MyContactListener _listener = null;
    protected NSMutableArray _contacts = null;
    /* Accessor methods for C++ contact listener to access contact listener */
    public b2ContactListener listener()
    {
        return _listener;
    }
    /* End C++ Accessor methods for contackt listener */

    public override object init()
    {
        if ((base.init()) != null)
        {
            // The listener is built with a reference back to this manager.
            this._listener = new MyContactListener(this);
            this._contacts = new NSMutableArray().initWithCapacity(10);
        }
        return this;
    }
    public override void dealloc()
    {
        @global.delete<MyContactListener>(_listener);
        _listener = null;
        @global.SAFE_RELEASE_VAR<NSMutableArray>(ref this._contacts, false);
        base.dealloc();
    }

    /// <summary>
    /// Records come from allocContact and leave through releaseContact, which cleans each one
    /// before releasing it; every path that drops a record uses this pair.
    /// </summary>
    public object allocContact()
    {
        return new RealB2Contact().init();
    }
    public void releaseContact(RealB2Contact contact)
    {
        contact.clean();
        contact.release();
    }
    public void beginContact(b2Contact contact)
    {
        // If fixture A accepts, the record is marked for inversion, stored, and bound to a new
        // brother record, which then tries fixture B. If A rejects, the same record tries B, so
        // one contact yields zero, one or two records.
        RealB2Contact mB2Contact = (RealB2Contact)allocContact();
        if (mB2Contact.setContactForFixtureA(contact))
        {
            mB2Contact.RequireInversion = (true);
            _contacts.addObject(mB2Contact);
            RealB2Contact PV = (RealB2Contact)allocContact();
            mB2Contact.bindToBrotherContact(PV);
            mB2Contact = PV;
        }
        if (mB2Contact.setContactForFixtureB(contact))
        {
            _contacts.addObject(mB2Contact);
        }
        else
        {
            // A record that no fixture side accepted is released rather than stored.
            releaseContact(mB2Contact);
        }
    }
    public void finalizeContact(RealB2Contact contact)
    {
        if (contact != null)
        {
            // Only a record flagged as touching was added to its object, so only such a record is
            // removed from it before it leaves the list.
            if (contact.IsTouching != false)
            {
                contact.Object.removeContact(contact);
            }
            _contacts.removeObject(contact);
            releaseContact(contact);
        }
    }
    public void endContact(b2Contact contact)
    {
        RealB2Contact endedContact = null;
        if (_contacts != null)
        {
            // Only the first matching record is taken, and the search stops there.
            foreach (RealB2Contact mB2Contact in _contacts)
            {
                if (mB2Contact.Contact == contact)
                {
                    endedContact = mB2Contact;
                    break;
                }
            }
        }
        if (endedContact != null)
        {
            // The brother is finalized before the matched record. finalizeContact ignores null, so
            // a record without a brother only loses itself.
            finalizeContact(endedContact.BrotherContact);
        }
        if (endedContact != null)
        {
            finalizeContact(endedContact);
        }
    }
    public void tickContacts()
    {
        if (_contacts != null)
        {
            foreach (RealB2Contact mB2Contact in _contacts)
            {
                // The flag is overwritten first, so preStatus holds the last tick's state and each
                // change from false to true or from true to false is seen exactly once.
                bool preStatus = mB2Contact.IsTouching;
                mB2Contact.IsTouching = mB2Contact.Contact.IsTouching();
                if (preStatus == false && mB2Contact.Contact.IsTouching() != false)
                {
                    // The manifold comes from b2LocalAllocator and is handed back to it at the end
                    // of this branch.
                    b2WorldManifold worldManifold = b2LocalAllocator.Allocate<b2WorldManifold>();
                    mB2Contact.Contact.GetWorldManifold(worldManifold);
                    Vector2 normal = worldManifold.normal;
                    normal *= 0.2f;
                    // When touching starts, the initial impulse is updated, but the record is
                    // added only if its object listens to contacts.
                    mB2Contact.updateInitialImpulse();
                    if (mB2Contact.Object.isListenningToContacts())
                    {
                        mB2Contact.Object.addContact(mB2Contact);
                    }
                    {
                        Vector2 adjustedNormal = worldManifold.normal;
                        adjustedNormal.Normalize();
                        Vector2 reljV1 = mB2Contact.SourceFixture.GetBody().GetLinearVelocity();
                        Vector2 reljV2 = mB2Contact.TargetFixture.GetBody().GetLinearVelocity();

                        // Select the FASTEST refV
                        if (reljV1.LengthSquared() < reljV2.LengthSquared())
                        {
                            reljV1 = reljV2;
                        }
                        float proj = Vector2.Dot(reljV1, adjustedNormal);
                        Vector2 finalprojV = adjustedNormal;
                        finalprojV *= proj;
                    }
                    b2LocalAllocator.Free<b2WorldManifold>(ref worldManifold);
                }
                if (preStatus != false && mB2Contact.Contact.IsTouching() == false)
                {
                    // When touching stops, removal is asked for whether or not the object listens.
                    mB2Contact.Object.removeContact(mB2Contact);
                }
            }
        }
    }
    public void clearAllContacts()
    {
        if (_contacts != null)
        {
            // Every record is released, then the list is emptied; records are not removed from
            // their objects first.
            foreach (RealB2Contact mB2Contact in _contacts)
            {
                releaseContact(mB2Contact);
            }
        }
        _contacts.removeAllObjects();
    }
}
