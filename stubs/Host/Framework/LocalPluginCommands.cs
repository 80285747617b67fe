// Stand-in for the back-office host's plug-in command contract (Brarovo.PluginInterfaces.LocalPluginCommands):
// the error a plug-in raises to have its message shown to the user as it is.
using System;

namespace Brarovo.PluginInterfaces.LocalPluginCommands
{
    public class DisplayableException : Exception
    {
        public DisplayableException(string message) : base(message) { }
    }
}
