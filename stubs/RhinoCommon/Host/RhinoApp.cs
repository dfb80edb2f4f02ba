// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: the application,
// its command line (RunScript) and the plug-in settings store, as the plug-in's code calls them.
using System;
using System.Collections.Generic;
using System.Text;
using Rhino.Commands;

namespace Rhino
{
    public static class RhinoApp
    {
        public static event EventHandler EscapeKeyPressed;

        public static Version Version { get; } = new Version(8, 0, 0, 0);

        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
        }

        public static void WriteLine(string format, object arg0)
        {
            Console.WriteLine(format, arg0);
        }

        /// <summary>There is no window to focus.</summary>
        public static void SetFocusToMainWindow()
        {
        }

        /// <summary>
        /// Types the script's words into the command line: a word naming a registered command
        /// (with or without leading _ or -) runs it; every other word waits for the next prompt.
        /// Returns false when a command that ran did not end in Success or Nothing.
        /// </summary>
        public static bool RunScript(string script, bool echo)
        {
            if (echo)
                Console.WriteLine(script);
            CommandLine.Type(script);
            if (CommandLine.Running)
                return true;

            var ok = true;
            CommandLine.Running = true;
            try
            {
                while (CommandLine.TakeCommand(out Command command))
                {
                    var result = command.Run(RhinoDoc.ActiveDoc, RunMode.Interactive);
                    if (result != Result.Success && result != Result.Nothing)
                        ok = false;
                }
            }
            finally
            {
                CommandLine.Running = false;
            }
            return ok;
        }
    }

    /// <summary>The words typed into the command line that no prompt has taken yet.</summary>
    internal static class CommandLine
    {
        static readonly LinkedList<string> words = new LinkedList<string>();

        internal static bool Running;

        internal static void Type(string script)
        {
            if (string.IsNullOrEmpty(script))
                return;
            // Words are split at white space; a double-quoted word may hold spaces.
            var word = new StringBuilder();
            var quoted = false;
            var any = false;
            foreach (var c in script)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                        words.AddLast(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                words.AddLast(word.ToString());
        }

        /// <summary>Takes the next waiting word for a prompt.</summary>
        internal static bool TryTake(out string word)
        {
            if (words.Count == 0)
            {
                word = null;
                return false;
            }
            word = words.First.Value;
            words.RemoveFirst();
            return true;
        }

        /// <summary>Looks at the next waiting word without taking it.</summary>
        internal static string Peek()
        {
            return words.Count == 0 ? null : words.First.Value;
        }

        /// <summary>Takes the first waiting word that names a registered command.</summary>
        internal static bool TakeCommand(out Command command)
        {
            for (var node = words.First; node != null; node = node.Next)
            {
                command = Command.Find(node.Value);
                if (command != null)
                {
                    words.Remove(node);
                    return true;
                }
            }
            command = null;
            return false;
        }

        /// <summary>A word without the leading _ (English name) and - (no dialog) marks.</summary>
        internal static string Bare(string word)
        {
            return word.TrimStart('_', '-');
        }

        internal static bool IsEnter(string word)
        {
            return string.Equals(Bare(word), "Enter", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>A plug-in's settings, kept in memory for the session.</summary>
    public class PersistentSettings
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetBool(string key, bool value)
        {
            values[key] = value;
        }

        public void SetString(string key, string value)
        {
            values[key] = value;
        }

        public bool TryGetBool(string key, out bool value)
        {
            if (values.TryGetValue(key, out object stored) && stored is bool b)
            {
                value = b;
                return true;
            }
            value = false;
            return false;
        }

        public bool TryGetString(string key, out string value)
        {
            if (values.TryGetValue(key, out object stored) && stored is string s)
            {
                value = s;
                return true;
            }
            value = null;
            return false;
        }

        public void DeleteItem(string key)
        {
            values.Remove(key);
        }
    }

    public class PersistentSettingsSavedEventArgs : EventArgs
    {
        internal PersistentSettingsSavedEventArgs(bool savedByThisRhino)
        {
            SavedByThisRhino = savedByThisRhino;
        }

        /// <summary>True when this Rhino saved the settings, false when another instance did.</summary>
        public bool SavedByThisRhino { get; }
    }
}
