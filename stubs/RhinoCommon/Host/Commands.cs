// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: commands, which
// register themselves by English name and run when RhinoApp.RunScript types that name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Commands
{
    public enum Result
    {
        Success = 0,
        Cancel = 1,
        Nothing = 2,
        Failure = 3,
    }

    public enum RunMode
    {
        Interactive = 0,
    }

    public abstract class Command
    {
        static readonly Dictionary<string, Command> registered = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers the command under its EnglishName.</summary>
        protected Command()
        {
            registered[EnglishName] = this;
        }

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);

        /// <summary>The registered command a command-line word names (leading _ and - ignored).</summary>
        internal static Command Find(string word)
        {
            registered.TryGetValue(CommandLine.Bare(word), out Command command);
            return command;
        }

        internal static Command Find(Type type) => registered.Values.FirstOrDefault(c => c.GetType() == type);
    }
}
