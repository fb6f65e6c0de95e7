/*
 * Tracks which checkpoint the player currently belongs to. A lazily created singleton registers
 * itself for ticks and collects checkpoints through add. Each tick, it re-selects the nearest
 * eligible checkpoint whenever the player leaves the holding distance of the current one. The
 * player is looked up by the name Player on demand, and Invalidate clears all state so that a new
 * scene can register its own checkpoints.
 */
using System.Collections.Generic;

using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;

namespace TalbeRix.Managers.Checkpoints
{
   public class CheckPointManager : TorqueObject, ITickObject
   {

      private static CheckPointManager _instance;
      public static CheckPointManager Instance
      {
         get
         {
            if (_instance == null)
            {
               _instance = new CheckPointManager();
               ProcessList.Instance.AddTickCallback(_instance);
            }
            return _instance;
         }
      }

      List<CheckPoint> _list = new List<CheckPoint>(); //our master list of checkpoints

      T2DSceneObject _player;

      CheckPoint _currentCheckPoint; //the check point we're in


      public void Invalidate()
      {
         _player = null;
         _list.Clear();
         _currentCheckPoint = null;
      }

      public void init()
      {
         _player = TorqueObjectDatabase.Instance.FindObject("Player") as T2DSceneObject;
      }

      public void add(CheckPoint cp)
      {
        // A start point becomes current at once; with several start points, the last one added
        // wins.
        if(cp.IsStartPoint)
           _currentCheckPoint = cp;

        _list.Add(cp);

      }
      #region ITickObject Members

      public void ProcessTick(Move move, float dt)
      {
         if (_currentCheckPoint == null)
         {
            findClosest();
            return;
         }


         if (_player == null) init();
         if (_player == null) return;

         // Re-selection happens only after the player strays beyond the current checkpoint's own
         // HoldingDistance.
         if (Vector2.Distance(_currentCheckPoint.Position, _player.Position) > _currentCheckPoint.HoldingDistance)
         {
            findClosest();
         }

      }

      void findClosest()
      {
         if (_player == null)
         {
            init();
            if (_player == null) return;
         }

         // Starting from the current checkpoint means it is kept when no checkpoint is in range;
         // if there is none, it stays null.
         CheckPoint closest = _currentCheckPoint;
         float distance = float.PositiveInfinity;



         float disTo;
         foreach (CheckPoint cp in _list)
         {
            //is this the closest thing to us?
            disTo = Vector2.Distance(cp.Position, _player.Position);

            // A candidate must be nearer than the best so far and within its own HoldingDistance.
            // Unvalidated checkpoints also require the player on the allowed side: Left skips when
            // the player's X is less than the checkpoint's X, Right when it is greater, and Up and
            // Down do the same on Y.
            if (disTo < distance && disTo <= cp.HoldingDistance)
            {
               //is this a one way cp?
               if (cp.Validated == false)
               {
                  //check which direction is neccesary
                  switch (cp.ApproachDirection)
                  {
                     case CheckPoint.ApproachVector.Left:
                        if (_player.Position.X < cp.Position.X) continue;
                        break;
                     case CheckPoint.ApproachVector.Right:
                        if (_player.Position.X > cp.Position.X) continue;
                        break;
                     case CheckPoint.ApproachVector.Up:
                        if (_player.Position.Y < cp.Position.Y) continue;
                        break;
                     case CheckPoint.ApproachVector.Down:
                        if (_player.Position.Y > cp.Position.Y) continue;
                        break;
                  }
               }

               closest = cp;
               distance = disTo;

               // Each checkpoint that becomes the running best is marked validated, even if a
               // nearer one replaces it later in the loop, and from then on its side test no
               // longer applies.
               cp.Validated = true;

            }
         }

         _currentCheckPoint = closest;

      }
      public void InterpolateTick(float k)
      {
      }

      #endregion

   }
}
