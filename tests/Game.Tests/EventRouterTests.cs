/*
 * Checks the event router's per-event handler list through one run: a handler that removes itself
 * while update is dispatching, the same method added twice, a removal made with a new delegate
 * over that method, and removals or updates for events nobody is listening to.
 */
using System.Collections.Generic;
using GarageGames.Torque.GameUtil;
using Xunit;

namespace Game.Tests
{
    public class EventRouterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this list starts empty every time.
        /// </summary>
        readonly List<string> calls = new List<string>();

        void each() { calls.Add("each"); }

        [Fact]
        public void HandlersMayRemoveThemselvesWhileUpdateRunsAndUnknownRemovesDoNothing()
        {
            // Declared as null first so the lambda can name itself when it removes itself.
            EventRouter.eventDelegate once = null;
            once = () => { calls.Add("once"); EventRouter.Instance.remove("TestQuit", once); };

            // Removing a handler that was never added must not throw or change anything.
            EventRouter.Instance.remove("TestQuit", each);
            EventRouter.Instance.add("TestQuit", once);
            EventRouter.Instance.add("TestQuit", each);
            EventRouter.Instance.add("TestQuit", each);
            EventRouter.Instance.update("TestQuit");
            // The expected calls show that this removes only one of the two each entries, since
            // the second update still calls each once: first update gives once, each, each; second
            // gives each.
            EventRouter.Instance.remove("TestQuit", new EventRouter.eventDelegate(each));
            EventRouter.Instance.update("TestQuit");
            EventRouter.Instance.update("NothingListens");

            Assert.Equal(new[] { "once", "each", "each", "each" }, calls);
        }
    }
}
