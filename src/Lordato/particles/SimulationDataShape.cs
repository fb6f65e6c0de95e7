/*
 * Supplies a center point for physics-shaped pieces through a link point named LinkPoint2. On
 * registration it reads the name of the shape material on the owner's Farseer body component. For
 * the shape names it recognises, it makes sure the owner has a link point component holding
 * LinkPoint2 at a fixed local offset for that shape. getCenter later turns that point into world
 * space using the owner's rotation, or falls back to the plain position when the owner has no link
 * points.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Materials;
using GarageGames.Torque.FarseerEngine;
using Lordato;

namespace Lordato.particles
{
  [TorqueXmlSchemaType()]
  public class SimulationDataShape : TorqueComponent
  {
    private T2DSceneObject _sceneObject;

        /// <summary>
        /// Returns Vector2.Zero before the component has an owner, and the owner's position when it
        /// has no link point component. Otherwise it maps LinkPoint2 from local to world
        /// coordinates with the current rotation and no extra offset.
        /// </summary>
        public Vector2 getCenter()
        {
            if (Owner == null)
            {
                return Vector2.Zero;
            }

            if (_sceneObject.LinkPoints == null)
            {
                return _sceneObject.Position;
            }


            Vector2 localPoint;
            float localRot;

            _sceneObject.LinkPoints.GetLinkPoint("LinkPoint2", out localPoint, out localRot);

            // Rotation is passed so the local offset turns with the piece.
            return _sceneObject.GetWorldLinkPosition(localPoint, _sceneObject.Rotation, Vector2.Zero);
        }

    protected override bool _OnRegister(TorqueObject owner)
    {
      if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
        return false;

      _sceneObject = owner as T2DSceneObject;

      Vector2 localPoint;
      float localRot;

      // The shape material's name drives the choice of offset below; a body without a material
      // keeps whatever link points it already has.
      FSBodyComponent body = _sceneObject.Components.FindComponent<FSBodyComponent>();
      RenderMaterial dat = body.ShapeMaterial;

      if (dat == null)
          return true;

      string filename = dat.Name;

            #region HourGlass
      // Names are matched by case-sensitive substring search in this order, and the first matching
      // branch wins. Hourglass, largeRect and the circle, y and square shapes get no link point
      // added.
      if (filename.IndexOf("hourglass") > -1 || filename.IndexOf("largeRect") > -1)
      {
      }
            #endregion
            #region mini bullet
            else if (filename.IndexOf("miniBullet") > -1)
            {
                T2DLinkPointComponent linkPointLegh2 = _sceneObject.LinkPoints;
                //No link point component, add one
                if (linkPointLegh2 == null)
                {
                    // Created only when the owner has none, so existing link points are kept.
                    linkPointLegh2 = new T2DLinkPointComponent();
                    _sceneObject.Components.AddComponent(linkPointLegh2);
                }

                //No LinkPoint2, add it
                if (_sceneObject.LinkPoints.GetLinkPoint("LinkPoint2", out localPoint, out localRot) == false)
                {
                    // Applied only when LinkPoint2 is missing, so a point already defined on the
                    // object keeps its own offset.
                    linkPointLegh2.AddLinkPoint("LinkPoint2", new Vector2(0.00f, -0.318621f), 0.0f);
                }
            }
            #endregion
            #region smallRect
            else if (filename.IndexOf("smallRect") > -1)
            {
                T2DLinkPointComponent linkPointLegh2 = _sceneObject.LinkPoints;
                //No link point component, add one
                if (linkPointLegh2 == null)
                {
                    linkPointLegh2 = new T2DLinkPointComponent();
                    _sceneObject.Components.AddComponent(linkPointLegh2);
                }

                //No LinkPoint2, add it
                if (_sceneObject.LinkPoints.GetLinkPoint("LinkPoint2", out localPoint, out localRot) == false)
                {
                    // Zero offset: LinkPoint2 sits at the object's local origin.
                    linkPointLegh2.AddLinkPoint("LinkPoint2", new Vector2(0.00f, 0.00f), 0.0f);
                }
            }
            #endregion
            #region sidewaysT
            else if (filename.IndexOf("sidewaysT") > -1)
            {
                T2DLinkPointComponent linkPointLegh2 = _sceneObject.LinkPoints;
                //No link point component, add one
                if (linkPointLegh2 == null)
                {
                    linkPointLegh2 = new T2DLinkPointComponent();
                    _sceneObject.Components.AddComponent(linkPointLegh2);
                }

                //No LinkPoint2, add it
                if (_sceneObject.LinkPoints.GetLinkPoint("LinkPoint2", out localPoint, out localRot) == false)
                {
                    linkPointLegh2.AddLinkPoint("LinkPoint2", new Vector2(-0.2f, 0.0f), 0.0f);
                }
            }
            #endregion
            #region circ & cross
            else if (filename.IndexOf("circleShape") > -1 || filename.IndexOf("yShape") > -1 || filename.IndexOf("squareShape") > -1)
            {
                
            }
            #endregion
            #region Equals
            else if (filename.IndexOf("equa") > -1)
            {
                // Any name containing "equa" lands here, provided no earlier branch matched.
                T2DLinkPointComponent linkPointLegh2 = _sceneObject.LinkPoints;
                //No link point component, add one
                if (linkPointLegh2 == null)
                {
                    linkPointLegh2 = new T2DLinkPointComponent();
                    _sceneObject.Components.AddComponent(linkPointLegh2);
                }

                //No LinkPoint2, add it
                if (_sceneObject.LinkPoints.GetLinkPoint("LinkPoint2", out localPoint, out localRot) == false)
                {
                    linkPointLegh2.AddLinkPoint("LinkPoint2", new Vector2(0f, 0.3037450f), 0.0f);
                }
            }
            #endregion
            #region FortyFive
            else if (filename.IndexOf("fortyfive") > -1)
            {
                T2DLinkPointComponent linkPointLegh2 = _sceneObject.LinkPoints;
                //No link point component, add one
                if (linkPointLegh2 == null)
                {
                    linkPointLegh2 = new T2DLinkPointComponent();
                    _sceneObject.Components.AddComponent(linkPointLegh2);
                }

                //No LinkPoint2, add it
                if (_sceneObject.LinkPoints.GetLinkPoint("LinkPoint2", out localPoint, out localRot) == false)
                {
                    // Equal magnitudes put the point on the diagonal between negative x and
                    // positive y.
                    linkPointLegh2.AddLinkPoint("LinkPoint2", new Vector2(-0.414f, 0.414f), 0.0f);
                }
            }
            #endregion

      return true;
    }
  }
}
