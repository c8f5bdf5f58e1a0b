using System;

namespace Midelio
{
    /// <summary>
    /// The game-flow event hub; Back() tells the open panel to close.
    /// </summary>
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
