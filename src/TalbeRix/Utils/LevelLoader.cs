/*
 * Delays a loading callback by a few ticks so the loading screen can appear first. A caller passes
 * a delegate through one of three loadLevel overloads, and the singleton then registers for ticks.
 * ProcessTick counts ticks until ready, then unregisters, kills the LoadingScreen and calls the
 * stored delegate, chosen by whichever parameter is set. The state is reset just before that call,
 * so the next loadLevel, even one the delegate makes, starts from zero with its own argument.
 */
using System.Diagnostics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using TalbeRix.PauseGUI;
using StarterGame2D;

namespace TalbeRix.Utils
{
    //Load and Create Level

        public class LevelLoader : TorqueObject, ITickObject
        {
            /////////////////////////////////////////
            #region -- If we need delayed loading----

            private const int ticksTillLoading = 90;

            /// <summary>
            /// Created on first access through Instance.
            /// </summary>
            private static LevelLoader _instance;

            /// <summary>
            /// These choose which delegate fires: a non-empty parameter wins, then parameterInt
            /// above -1, otherwise the no-argument delegate. Both are reset as it fires.
            /// </summary>
            private string parameter = "";
            private int parameterInt = -1;

            /// <summary>
            /// Ticks counted since the last loadLevel call.
            /// </summary>
            private int numTicks;

            public delegate void loadDelegate();

            public delegate void loadDelegateParam(string param);

            public delegate void loadDelegateParamInt(int param);

            private loadDelegate _loadDelegate;
            private loadDelegateParam _loadDelegateParam;
            private loadDelegateParamInt _loadDelegateParamInt;

            private bool _readyToLoad;

            #endregion
            /////////////////////////////////////////

            #region Singleton Gum

	     		public static LevelLoader Instance
		        {
			        get
			        {
				        if (_instance == null)
					        _instance = new LevelLoader();
				        return _instance;
			        }
		        }
	        #endregion

            #region Delayed Loading

            /// <summary>
            /// Setting this true makes the next tick fire at once instead of waiting for the count.
            /// </summary>
            public bool ReadyToLoad
            {
                get { return _readyToLoad; }
                set { _readyToLoad = value; }
            }

            #endregion

            #region ITickObject Members

            /// Process Tick. Called every Tick
            /// <param name="move">move object</param>
            /// <param name="dt">time</param>
            public void ProcessTick(Move move, float dt)
            {
                ///////////////////////////////
                #region -- If we need delay loading ---

                numTicks++;
                // Fires on the fourth tick after loadLevel: numTicks goes 1, 2, 3, 4 and only 4 is
                // greater than 3.
                if(numTicks>3)
                {
                    _readyToLoad=true;
                }

                // Leaving the process list before calling the delegate means it runs once per
                // loadLevel.
                if (_readyToLoad)
                {
                    //Shut off this part of the loader
                    ProcessList.Instance.RemoveObject(this);

                    //Shut off the loading screen
                    LoadingScreen.Instance.kill();

                    string param = parameter;
                    int paramInt = parameterInt;

                    //reset
                    parameter = "";
                    // Resetting here returns the loader to its no-argument state for the next
                    // request.
                    parameterInt = -1;
                    numTicks = 0;

                    //Call the function
                    if (param.Length > 0)
                    {
                        // For example, loadLevel(f, "x") makes this call f("x"), while
                        // loadLevel(g, 0) leaves parameter empty and parameterInt at 0, so g(0) is
                        // called.
                        _loadDelegateParam(param);
                    }
                    else if (paramInt>-1)
                    {
                        _loadDelegateParamInt(paramInt);
                    }
                    else
                    {
                        _loadDelegate();
                    }
                }
                #endregion
                ///////////////////////////////
            }

            /// <summary>
            /// Interpolates the between current and last tick
            /// </summary>
            /// <param name="k">Percentage into the next tick at the current time</param>
            public void InterpolateTick(float k)
            {

            }


            /// <summary>
            /// Stores the string argument and delegate, registers for ticks, and clears readiness
            /// and the tick count, which restarts the wait even if a load was pending.
            /// </summary>
            public void loadLevel(loadDelegateParam callToFunction, string param)
            {
                parameter =param;
                ProcessList.Instance.AddTickCallback(this);
                _readyToLoad = false;
                numTicks = 0;
                _loadDelegateParam = callToFunction;
            }
            /// <summary>
            /// Same as the string overload, but the integer argument is used only if it is above
            /// -1.
            /// </summary>
            public void loadLevel(loadDelegateParamInt callToFunction, int param)
            {
                parameterInt=param;
                ProcessList.Instance.AddTickCallback(this);
                _readyToLoad = false;
                numTicks = 0;
                _loadDelegateParamInt = callToFunction;
            }

            /// <summary>
            /// Passes in a delegate and queues the func for next update.
            /// </summary>
            /// <param name="callToFunction">A delegate gum. Use it to pass in func.</param>
            public void loadLevel(loadDelegate callToFunction)
            {
                // No argument is stored, so this delegate fires only while parameter is empty and
                // parameterInt is -1.
                ProcessList.Instance.AddTickCallback(this);
                _readyToLoad = false;
                numTicks = 0;
                _loadDelegate = callToFunction;
            }
            
            #endregion
        }
}
