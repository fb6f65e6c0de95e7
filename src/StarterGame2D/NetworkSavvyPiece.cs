/*
 * Registers a scene piece with PieceNetworking once the piece has a network template and a session
 * exists, and gives it a generated id. _OnRegister only caches the sprite and asks for ticks.
 * ProcessTick retries the registration every tick until both conditions hold, then does it once.
 * Unregistration removes the piece from PieceNetworking.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using Lordato.Globals;



using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;



namespace StarterGame2D
{
    [TorqueXmlSchemaType]
    public class NetworkSavvyPiece : TorqueComponent, ITickObject
    {
       private T2DAnimatedSprite _anim;
       private bool _postRegisterCompleted;
       private string _pieceId = "";
       /// <summary>
       /// Shared by all instances, so every piece id gets a different counter value within a run.
       /// </summary>
       private static int uniqueId;


       public T2DSceneObject SceneObject
       {
           get { return Owner as T2DSceneObject; }
       }
        #region ITickObject Members
        [System.Xml.Serialization.XmlIgnore()]
        public string PieceId
        {
            set { _pieceId = value; }
            get { return _pieceId; }
        }


        /// <summary>
        /// noValue marks a piece that is not networked; such a piece never registers with
        /// PieceNetworking.
        /// </summary>
        private NetworkPieceTemplateNames _networkPieceTemplateName = NetworkPieceTemplateNames.noValue;
        [TorqueXmlSchemaType]
        public NetworkPieceTemplateNames TemplateNameEnum
        {
            set{_networkPieceTemplateName = value;}
            get { return _networkPieceTemplateName; }
        }

       
        public enum NetworkPieceTemplateNames { NetYPieceTemplate, NetCirclePieceTemplate, NetSidewaysTTemplate, Net45TriangleTemplate, NetCrossTemplate, NetSquareTemplate, NetEquaPieceTemplate, NetHourglassPieceTemplate, NetHourglassPieceWideTemplate, NetLargeRectTemplate, NetSmallRectTemplate, NetOctaTemplate, NetMiniBulletTemplate, noValue };

        [System.Xml.Serialization.XmlIgnore()]
        public string TemplateName
        {
            // Returns the enum member's name, for example NetCrossTemplate.
            get { return _networkPieceTemplateName.ToString(); }
        
        }



        public uint CurFrame
        {
            // Valid only when the owner is a T2DAnimatedSprite, since _anim comes from an as cast
            // in _OnRegister.
            get { return _anim.CurrentFrame; }
        }



        public virtual void ProcessTick(Move move, float dt)
        {
            if (!_postRegisterCompleted && _networkPieceTemplateName != NetworkPieceTemplateNames.noValue && TalbeRix.NetworkingGlobals.networkSession!=null )
            {

                // Builds the id from the counter and the truncated X and Y written together:
                // counter 3 at (12.7, -40.2) gives NP3_12-40. The counter is post-incremented, so
                // the first id uses 0.
                _pieceId = "NP" + (uniqueId++) + "_" + (int)SceneObject.Position.X + (int)SceneObject.Position.Y;
                Lordato.Managers.Pieces.PieceNetworking.Instance.add(this);
                
                _postRegisterCompleted = true;
                
            }
            
        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            NetworkSavvyPiece t = obj as NetworkSavvyPiece;
            // Only the template is copied; the clone gets its own PieceId on its own ticks.
            t.TemplateNameEnum = TemplateNameEnum;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            if (!(owner is T2DSceneObject)) return false;

            _anim = owner as T2DAnimatedSprite;


            ProcessList.Instance.AddTickCallback(owner, this);
            
            return true;
        }


        protected override void _PostRegister()
        {

            base._PostRegister();
            
        }

        protected void doNetorkPieceSetup()
        {
            
        }



        protected override void _OnUnregister()
        {
            // Called whether or not ProcessTick ever added the piece.
            Lordato.Managers.Pieces.PieceNetworking.Instance.remove(this);
            
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
