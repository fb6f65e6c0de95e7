/*
 * Runs an end-of-level sequence that destroys the remaining pieces one at a time, awards
 * escalating points for each explosion, and then asks the requirement component to decide win or
 * lose. init collects every non-template scene object that carries a ControllablePiece or an
 * ObsticlePieceComponent into two lists. It also schedules a music cue sized by how many objects
 * it found, registers itself for ticks, and fills the score table. ProcessTick counts a timer
 * down. Each time the timer runs out it explodes the head of the obstacle list, and it turns to
 * the piece list only once the obstacle list is empty. Each explosion clones the component's win
 * explosion, spawns a ScoreBooster carrying the awarded points, and adds those points to both
 * ScoreComponent and RequirementComponent. When both lists are empty the object marks itself for
 * deletion, leaves the process list and calls determineWinLose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using SaveTheCore;
using GarageGames.Torque.GameUtil;

namespace Lordato
{
    public class CampaignWinSequence : TorqueObject, ITickObject
    {
        /// <summary>
        /// Highest cue version passed to the music manager; objects beyond this cap turn into a
        /// delay instead, see init.
        /// </summary>
        const int cueMax = 9;
        /// <summary>
        /// Points per explosion, keyed by explosion index 0 to 22; indices past the last key are
        /// clamped to it when looked up.
        /// </summary>
        public Dictionary<int, int> indexToScoreTable = new Dictionary<int, int>();
        List<ControllablePiece> _pieces = new List<ControllablePiece>();
        List<ObsticlePieceComponent> _obsticles = new List<ObsticlePieceComponent>();
        /// <summary>
        /// Running index into indexToScoreTable; it rises by one per explosion, plus two or three
        /// for multiplier obstacles.
        /// </summary>
        int numExplosions = 0;
        float delayBetweenExplosions = 1;
        /// <summary>
        /// Counts down by dt each tick; starting at 1 means the first explosion waits until
        /// delayBetweenExplosions' worth of time has passed.
        /// </summary>
        float elapsed = 1;
        

        //initializes the class, if called the sequence starts
        public void init()
        {
            List<T2DSceneObject> _objectlist = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
            foreach(T2DSceneObject item in _objectlist){
                // Templates are skipped so that only live instances are exploded and scored.
                if(item.IsTemplate){continue;}
                ControllablePiece cp = item.Components.FindComponent<ControllablePiece>();
                ObsticlePieceComponent opc = item.Components.FindComponent<ObsticlePieceComponent>();
                
                // An object that carries both components goes only into _pieces because of the
                // else-if.
                if (cp != null)
                {
                    _pieces.Add(cp);
                }
                else if(opc != null)
                {
                    _obsticles.Add(opc);
                }
            }
            // Cue version is the object count plus one. Example: 3 pieces and 7 obstacles give 11,
            // which exceeds cueMax, so offset becomes 2 and cue 9 is scheduled with a delay of 2 *
            // 1000. With 3 or fewer objects the version stays under 5 and no cue is scheduled.
            int cueVersion = _pieces.Count + _obsticles.Count +1;
            int offset = 0;
            if (cueVersion >= 5)
            {
                if (cueVersion > cueMax)
                {
                    offset = cueVersion - cueMax;
                    cueVersion = cueMax;
                }

                // The cue version travels as the event data, which playCue unpacks.
                StarterGame2D.Game.Instance.Engine.RealTimeSchedule.Schedule(
                    offset * 1000, new ScheduledEventDelegate(playCue), cueVersion);
            }
            
            // The object registers its tick callback before pausing the process list and
            // registering itself in the database.
            ProcessList.Instance.AddTickCallback(this);
            ProcessList.Instance.IsPaused = true;
            TorqueObjectDatabase.Instance.Register(this);

            base.Name = "CampaignWinSequence";
            


            // The table is cleared first because Dictionary.Add throws on a duplicate key if init
            // runs again.
            indexToScoreTable.Clear();
            numExplosions = 0;
            indexToScoreTable.Add(0, 100);
            indexToScoreTable.Add(1, 200);
            indexToScoreTable.Add(2, 500);
            indexToScoreTable.Add(3, 1000);
            indexToScoreTable.Add(4, 2000);
            indexToScoreTable.Add(5, 5000);
            indexToScoreTable.Add(6, 7500);
            indexToScoreTable.Add(7, 15000);
            indexToScoreTable.Add(8, 25000);
            indexToScoreTable.Add(9, 50000);
            indexToScoreTable.Add(10, 100000);
            indexToScoreTable.Add(11, 200000);
            indexToScoreTable.Add(12, 300000);
            indexToScoreTable.Add(13, 400000);
            indexToScoreTable.Add(14, 500000);
            indexToScoreTable.Add(15, 600000);
            indexToScoreTable.Add(16, 700000);
            indexToScoreTable.Add(17, 800000);
            indexToScoreTable.Add(18, 900000);
            indexToScoreTable.Add(19, 1000000);
            indexToScoreTable.Add(20, 1100000);
            indexToScoreTable.Add(21, 1200000);
            indexToScoreTable.Add(22, 1500000);
            SoundManager.Instance.PlaySound("effects", "DestructWin");
        }
        /// <summary>
        /// Scheduled-event callback that casts DataToSend back to the cue version and plays the
        /// main avatar's theme at that version.
        /// </summary>
        public void playCue(object sender, ScheduledEventArguments scheduleEventArguments)
        {
            int cueVersion = (int)scheduleEventArguments.DataToSend; 
            Lordato.Music.MusicManager.Instance.playTheme(MainAvatar.Instance.MainAvatarName.ToString(), cueVersion);
        }

        #region ITickObject Members

        public void InterpolateTick(float k)
        {
            
        }

        /// <summary>
        /// Fires at most one explosion per timer expiry, and checks on every tick whether both
        /// lists are drained.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            elapsed -= dt;
            if (elapsed < 0)
            {
                
                // Obstacles always go first; pieces are only touched on ticks where the obstacle
                // list is empty.
                if (_obsticles.Count() > 0)
                {
                    // Leading entries whose scene object is gone are dropped silently, with no
                    // score and no timer reset.
                    while (_obsticles.Count() > 0 && _obsticles[0].SceneObject == null)
                    {
                        _obsticles.Remove(_obsticles[0]);
                    }
                    if (_obsticles.Count() > 0)
                    {
                        // An entry whose object exists but is not registered is removed without an
                        // explosion, and the timer stays expired, so the next entry is tried on
                        // the next tick.
                        if (_obsticles[0].SceneObject != null && _obsticles[0].SceneObject.IsRegistered)
                        {
                            // Only the deletion flag is set here, so the object's Position is
                            // still read below for the explosion and the booster.
                            _obsticles[0].SceneObject.MarkForDelete = true;
                            T2DSceneObject expl = _obsticles[0].WinExplosionTemplate.Clone() as  T2DSceneObject;
                                expl.Position = _obsticles[0].SceneObject.Position;
                                TorqueObjectDatabase.Instance.Register(expl);
                                // During a network session the explosion is also sent by template
                                // name and position so that the other side spawns it.
                                if (TalbeRix.NetworkingGlobals.networkSession != null)
                                {
                                    TalbeRix.Managers.FireballManager.FireballNetworking.Instance.createFireballs(_obsticles[0].WinExplosionTemplate.Name, expl.Position, Microsoft.Xna.Framework.Vector2.Zero);
                                }
                            // Adding the delay keeps any overshoot: elapsed -0.02 becomes 0.98.
                            // The piece branch assigns the delay instead and discards the
                            // overshoot.
                            elapsed += delayBetweenExplosions;
                            // Multiplier obstacles jump ahead in the table before the lookup.
                            // Example: numExplosions 3 with Multiply2X becomes 5, scores table[5]
                            // = 5000, and the post-increment leaves 6.
                            if (_obsticles[0].ObsticleEnumType  == (ObsticlePieceComponent.ObsticleType.Multiply2X))
                            {
                                numExplosions += 2;
                            }
                            else if (_obsticles[0].ObsticleEnumType == (ObsticlePieceComponent.ObsticleType.Multiply3X))
                            {
                                numExplosions += 3;
                            }
                            // Count - 1 is 22, so every explosion from index 22 on scores 1500000.
                            int pscore = indexToScoreTable[Math.Min(numExplosions++, indexToScoreTable.Count - 1)];
                            ScoreComponent.Instance.Score += pscore;
                            RequirementComponent.Instance.Score += pscore;

                            // A fresh scene object carrying a ScoreBooster with the same points is
                            // placed where the destroyed object stood.
                            T2DSceneObject sb = new T2DSceneObject();
                            ScoreBooster scorebooster = new ScoreBooster();
                            scorebooster.Score = pscore;
                            sb.Components.AddComponent(scorebooster);
                            sb.Position = _obsticles[0].SceneObject.Position;
                            TorqueObjectDatabase.Instance.Register(sb);
                            // The sound plays only while more entries remain after this one, so
                            // the final explosion is silent here.
                            if (_obsticles.Count > 1)
                            {
                                SoundManager.Instance.PlaySound("effects", "DestructWin"); 
                            }
                        }
                        
                        // The head is removed whether or not it exploded, so a skipped entry is
                        // never retried.
                        _obsticles.Remove(_obsticles[0]);
                    }
                }
                
                else if (_pieces.Count() > 0)
                {
                    // Pieces get the same dead-entry pruning as obstacles, but they have no
                    // multiplier bonus.
                    while (_pieces.Count() > 0 && _pieces[0].SceneObject == null)
                    {
                        _pieces.Remove(_pieces[0]);
                    }
                    if(_pieces.Count() > 0){
                        if (_pieces[0].SceneObject != null && _pieces[0].SceneObject.IsRegistered)
                        {
                            _pieces[0].SceneObject.MarkForDelete = true;
                            T2DSceneObject expl = _pieces[0].WinExplosionTemplate.Clone() as  T2DSceneObject;
                            expl.Position = _pieces[0].SceneObject.Position;
                            TorqueObjectDatabase.Instance.Register(expl);
                            if (TalbeRix.NetworkingGlobals.networkSession != null)
                            {
                                TalbeRix.Managers.FireballManager.FireballNetworking.Instance.createFireballs(_pieces[0].WinExplosionTemplate.Name, expl.Position, Microsoft.Xna.Framework.Vector2.Zero);
                            }
                            // The timer is set to exactly the delay, unlike the += used for
                            // obstacles.
                            elapsed = delayBetweenExplosions;
                            int pscore = indexToScoreTable[Math.Min(numExplosions++, indexToScoreTable.Count - 1)];
                            ScoreComponent.Instance.Score += pscore;
                            RequirementComponent.Instance.Score += pscore;

                            T2DSceneObject sb = new T2DSceneObject();
                            ScoreBooster scorebooster = new ScoreBooster();
                            scorebooster.Score = pscore;
                            sb.Components.AddComponent(scorebooster);
                            sb.Position = _pieces[0].SceneObject.Position;
                            TorqueObjectDatabase.Instance.Register(sb);
                            if (_pieces.Count > 1)
                            {
                                SoundManager.Instance.PlaySound("effects", "DestructWin"); 
                            }
                        }
                        _pieces.Remove(_pieces[0]);
                    }
                }
            }
            // This check also runs on ticks where the timer has not expired, so if init found no
            // objects the sequence ends on its first tick.
            if (System.Linq.Enumerable.Count<ControllablePiece>(_pieces) <= 0 && System.Linq.Enumerable.Count<ObsticlePieceComponent>(_obsticles) <= 0)
            {
                base.MarkForDelete = true;
                ProcessList.Instance.RemoveObject(this);
                // The object leaves the process list before the win/lose decision is requested.
                RequirementComponent.Instance.determineWinLose();
            }

        }

        #endregion

        protected void _OnUnregister()
        {
        }

    }
}
