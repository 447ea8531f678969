/*
 * Answers lookups against the argument array given at construction, always matching names ignoring
 * case. A value can follow its name as the next element ("-port 80") or be attached inline
 * ("port=80"), and GetArgValue tries the separate form first.
 */
using System;
using System.Linq;
using log4net;
using EAControllerDomain;

namespace EACommon.Utils
{
    public class CmdLineParser : MarshalByRefObject, ISettingsParser
    {
        private CmdLineParser()
        {
        }

        public string[] Settings
        {
            get
            {
                return args;
            }
        }
        private string[] args { get; }
        public CmdLineParser(string[] cmdLineArgs)
        {
            this.args = cmdLineArgs;
        }

        public bool Exists(string arg)
        {
            return args.Any(a => a.Equals(arg, StringComparison.OrdinalIgnoreCase));
        }

        public bool ExistsWithAssignment(string arg)
        {
            string argAssignment = arg + "=";
            // Only the prefix is matched, so "key=" with nothing after it still counts.
            return args.Any(a => a.StartsWith(argAssignment, StringComparison.OrdinalIgnoreCase));
        }
        public string GetArgValue(string arg)
        {
            string argValue = null;

            // When a name appears more than once, only the first match is used. IndexOf finds that
            // same element because found is taken from args.
            var found = args.Where(a => a.Equals(arg, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (!string.IsNullOrEmpty(found))
            {
                int index = Array.IndexOf(args, found);
                // The next element is returned whatever it holds, even another flag. For
                // {"-port","80"}, GetArgValue("-PORT") gives "80"; if the name is the last
                // element, the result is null.
                if (args.Length > (index + 1))
                {
                    argValue = args[index + 1];
                }
            }
            else
            {
                string argAssignment = arg + "=";
                found = args.Where(a => a.StartsWith(argAssignment, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (!string.IsNullOrEmpty(found))
                {
                    // Only the first "=" splits, so a value may itself contain "=": "key=a=b"
                    // gives "a=b". "key=" yields an empty string rather than null.
                    var tokens = found.Split(new[] { '=' }, 2);
                    if (tokens.Length == 2)
                    {
                        argValue = tokens[1];
                    }
                }
            }
            return argValue;
        }

    }
}
