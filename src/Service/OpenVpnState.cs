/*
 * Passes OpenVPN state and byte-count reports to the registered listeners and remembers the last
 * state with its message. A lock on the list guards the list and the last state. Listeners are
 * called on a snapshot copy after that lock is released, so a listener can add or remove listeners
 * during a call without deadlock.
 */
using System.Collections.Generic;

namespace ValteLio.Service
{
    /// <summary>
    /// Keeps OpenVPN's last state and tells it to the listeners, on the thread that reports it.
    /// </summary>
    public class OpenVpnState
    {
        public interface IStateListener
        {
            void UpdateState(string state, string logmessage);

            void UpdateByteCount(long bytesIn, long bytesOut);
        }

        static readonly List<IStateListener> listeners = new List<IStateListener>();
        /// <summary>
        /// Before any report, a new listener is told NOPROCESS.
        /// </summary>
        static string lastState = "NOPROCESS";
        static string lastLogmessage = "";

        /// <summary>
        /// The new listener is told the last state at once.
        /// </summary>
        public static void AddStateListener(IStateListener listener)
        {
            string state, logmessage;
            lock (listeners)
            {
                listeners.Add(listener);
                state = lastState;
                logmessage = lastLogmessage;
            }
            listener.UpdateState(state, logmessage);
        }

        public static void RemoveStateListener(IStateListener listener)
        {
            lock (listeners)
            {
                // Removing a listener that is not in the list does nothing.
                listeners.Remove(listener);
            }
        }

        public static void UpdateState(string state, string logmessage)
        {
            IStateListener[] targets;
            lock (listeners)
            {
                lastState = state;
                lastLogmessage = logmessage;
                targets = listeners.ToArray();
            }
            foreach (IStateListener listener in targets)
            {
                listener.UpdateState(state, logmessage);
            }
        }

        /// <summary>
        /// Byte counts are not kept, so a new listener gets none until the next report.
        /// </summary>
        public static void UpdateByteCount(long bytesIn, long bytesOut)
        {
            IStateListener[] targets;
            lock (listeners)
            {
                targets = listeners.ToArray();
            }
            foreach (IStateListener listener in targets)
            {
                listener.UpdateByteCount(bytesIn, bytesOut);
            }
        }
    }
}
