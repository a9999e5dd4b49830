using System;

namespace WpfSnapClient {
    /// <summary>
    /// Custom event args to support Command execution
    /// </summary>
    public class CommandEventArgs : EventArgs {
        public CommandEventArgs(string command, string args, object callback) {
            Command = command;
            Args = args;
            Callback = callback;
        }

        public string Args { get; private set; }

        public string Command { get; private set; }

        /// <summary>
        /// Callback is stored untyped, so a handler must cast it to whatever type the code raising
        /// the event passed in.
        /// </summary>
        public object Callback { get; private set; }

        /// <summary>
        /// Set if the command was processed and caused a return result (url in combo or search)
        /// </summary>
        public object Result { get; set; }
    }
}
