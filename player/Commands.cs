/*
 * Runs one text command at a time, splitting it on whitespace and dispatching on the first word.
 * `wait` runs the host for some seconds. Key chords, `hold` and `release` change key state and
 * then step the host once. `click`, `type` and `choose` find an active object by name, act on it
 * and step. `screen` prints the visible texts. Every branch that advances the host returns
 * `!Host.HasQuit`, so the caller's loop ends either on `quit` or when the game itself quits. Bad
 * arguments print a usage line and return true, so the loop goes on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The start's standard input commands: `KEY [KEY...]`, `hold KEY`, `release KEY`, `wait SECONDS`,
    /// `click NAME`, `type NAME TEXT`, `choose NAME INDEX`, `screen`, `quit`.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Receives usage lines, lookup failures and screen dumps.
        /// </summary>
        private readonly TextWriter _output;

        public Commands(TextWriter output)
        {
            _output = output;
        }

        /// <summary>Runs one command line; false once the program should end.</summary>
        public bool Execute(string line)
        {
            // A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps, so
            // "  hold   A " gives ["hold", "A"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing and keeps the loop running.
            if (words.Length == 0) return true;
            switch (words[0].ToLowerInvariant())
            {
                case "quit":
                    return false;
                case "wait":
                    float seconds = 1f;
                    // With no argument the wait is 1 s. The invariant culture makes "wait 0.5"
                    // mean half a second whatever the machine's locale.
                    if (words.Length > 1 && !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                        return Usage("wait SECONDS");
                    Host.Run(seconds);
                    return !Host.HasQuit;
                case "hold":
                    Host.Hold(Key(words[1]));
                    Host.Step();
                    return !Host.HasQuit;
                case "release":
                    Host.Release(Key(words[1]));
                    Host.Step();
                    return !Host.HasQuit;
                case "click":
                    return Act(words, 2, go => UIHost.Click(go));
                case "type":
                    // The text is every word after the name, rejoined with single spaces, so "type
                    // Box  a   b" types "a b" and "type Box" types an empty string.
                    return Act(words, 2, go => UIHost.Type(go, string.Join(" ", words.Skip(2))));
                case "choose":
                    int index = 0;
                    // A missing value leaves index at 0, but Act's three-word minimum still
                    // rejects "choose NAME" with a usage line.
                    if (words.Length > 2 && !int.TryParse(words[2], out index))
                        return Usage("choose NAME VALUE");
                    return Act(words, 3, go => UIHost.Choose(go, index));
                case "screen":
                    _output.WriteLine("--- screen ---");
                    foreach (string text in UIHost.VisibleTexts())
                        if (!string.IsNullOrWhiteSpace(text)) _output.WriteLine(text);
                    _output.WriteLine("--------------");
                    return true;
                default:
                    // Any other line is a key chord and is rejected whole if even one word is not
                    // a KeyCode name (case ignored). "LeftShift A" presses both keys in the same
                    // step.
                    if (words.Any(w => !Enum.TryParse(w, true, out KeyCode _)))
                    {
                        _output.WriteLine("unknown command or key: " + line.Trim());
                        return true;
                    }
                    Host.Press(words.Select(Key).ToArray());
                    Host.Step();
                    return !Host.HasQuit;
            }
        }

        /// <summary>
        /// minWords counts the command word, the name and, for `choose`, the value.
        /// </summary>
        private bool Act(string[] words, int minWords, Action<GameObject> action)
        {
            if (words.Length < minWords)
            {
                return Usage(words[0] + " NAME" + (minWords > 2 ? " VALUE" : ""));
            }
            // When several active objects share the name, only the first one found is used.
            GameObject target = Host.FindActive(words[1]).FirstOrDefault();
            if (target == null)
            {
                _output.WriteLine("no active object named " + words[1]);
                return true;
            }
            action(target);
            Host.Step();
            return !Host.HasQuit;
        }

        private bool Usage(string form)
        {
            _output.WriteLine("usage: " + form);
            return true;
        }

        /// <summary>
        /// Enum.Parse ignores case here. The chord branch checks every word with TryParse before
        /// calling this.
        /// </summary>
        private static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }
}
