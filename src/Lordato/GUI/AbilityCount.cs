/*
 * Shows a count with an "X" prefix as in-scene text, refreshed every tick from
 * RequirementComponent.Instance.NumPowersYouCanUse. Registration adds the component to the tick
 * list and points _text at itself. Each ProcessTick then rewrites the text before the base text
 * element handles the tick.
 */
using System;
using System.Collections.Generic;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;

using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;

namespace Lordato.GUI
{
    [TorqueXmlSchemaType]
    public class AbilityCount : InSceneTextElement
    {
        InSceneTextElement _text;

        public override void ProcessTick(Move move, float dt)
        {
            // Normally _text is already this from _OnRegister. Otherwise it falls back to the
            // first InSceneTextElement on the same scene object and seeds it with a placeholder.
            if (_text == null)
            {
                _text = SceneObject.Components.FindComponent<InSceneTextElement>();
                _text.Text = "X00";
                _text.onRegCode();
            }

            if (RequirementComponent.Instance != null)
            {
                // For example, 3 usable powers gives "X3". With no RequirementComponent instance,
                // the previous text stays.
                _text.Text = "X" + RequirementComponent.Instance.NumPowersYouCanUse.ToString();
                
            }
            base.ProcessTick(move, dt);
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        //Register
        protected override bool _OnRegister(TorqueObject owner)
        {

            // Only T2DSceneObject owners are accepted. Returning false skips the tick callback
            // below.
            if (!base._OnRegister(owner)
                || !(owner is T2DSceneObject))
                return false;

            // Register for a tick so we have a ProcessTick notification
            ProcessList.Instance.AddTickCallback(owner, this);
            _text = this;
           
            return true;
        }

        //Unregistered
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        //Register to interfaces
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

    }
}
