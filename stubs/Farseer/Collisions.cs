// Stand-in for Farseer Physics (FarseerGames.FarseerPhysics.Collisions): the collision delegate, the geometry that
// the Torque X Farseer components hand to it (with its Torque owner) and the contact list. The collision itself is
// found by Aether.Physics2D (see PhysicsSimulator).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.FarseerEngine;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>Called while two geometries touch, with the geometry that carries the delegate first;
    /// false makes the contact not collide for this step.</summary>
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    /// <summary>The collision shape of an FSGeomComponent.</summary>
    public partial class Geom
    {
        internal Geom(FSGeomComponent component) { Component = component; }

        internal readonly FSGeomComponent Component;

        /// <summary>The Torque object whose FSGeomComponent made this geometry.</summary>
        public TorqueObject Owner { get { return Component.Owner; } }
    }

    /// <summary>The world points (scene units) where two geometries touch.</summary>
    public partial class ContactList : List<Vector2>
    {
    }
}
