// Midelio.BFEventsGameFlow: the game-flow event hub; Back() tells the open panel to close
// (EditProfile closes the registration panel it opened).
using System;

namespace Midelio
{
    public static class BFEventsGameFlow
    {
        /// <summary>
        /// The argument is the panel id; Back() closes the current panel, id 0.
        /// </summary>
        public static event Action<int> OnBack;

        public static void Back()
        {
            // fire event if there are listeners
            if (OnBack != null) { OnBack.Invoke(0); }
        }
    }
}
