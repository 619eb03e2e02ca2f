/*
 * Turns an argument list into a chosen command description, typed option values and leftover
 * positional arguments, and also rebuilds command-line strings from option sets. Execute first
 * expands a lone "@file" argument into tokens. It then picks a command by its first argument, or
 * falls back to a nameless command, and answers "/?" help and "/CommandXML" requests. Everything
 * else goes to ParseOptions, which resets every option to its default, consumes the leading
 * switches, checks required and non-blank options, expands wildcards and checks the argument
 * count. Parsed values are written into the CommandLineOption objects themselves, and
 * CurrentDescription and CurrentArguments are set only when parsing succeeds. Errors go through a
 * callback that writes to Output and raises a flag, so several problems can be reported before
 * Execute returns false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;



namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Holds the command set, the output writer and the result of the last successful Execute; the
    /// option objects inside Commands are overwritten by every parse that selects their command.
    /// </summary>
    public class CommandLineParser
    {
        /// <summary>
        /// Execute searches this sequence in order and takes the first match, so a later command
        /// with the same name is never selected.
        /// </summary>
        public IEnumerable<CommandDescription> Commands;

        /// <summary>
        /// Forwards to CommandLineOption.CreateList to build an option list from the given
        /// arguments.
        /// </summary>
        public static IList<CommandLineOption> Options(params Object[] OptsOrSet)
        {
            return CommandLineOption.CreateList(OptsOrSet);
        }

        /// <summary>
        /// Usage prints this only when it lists more than one command, after the usage header
        /// lines.
        /// </summary>
        public string Documentation { get; set; } // /?? includes LongDescription/Documentation

        /// <summary>
        /// Used by ProgramName when Assembly.GetEntryAssembly returns null.
        /// </summary>
        public string UnknownProgramName     { get; set; } = "UnknownProgram";

        private string m_ProgramName;
        /// <summary>
        /// Computed lazily: the first get with no stored value uses the entry assembly's file name
        /// without its extension, so "tool.exe" gives "tool", and the result is cached. Setting
        /// null, as the static Execute does through the constructor, brings back the lazy lookup on
        /// the next get.
        /// </summary>
        public string ProgramName
        {
            get
            {
                if (m_ProgramName == null)
                {
                    m_ProgramName = Assembly.GetEntryAssembly() == null ? UnknownProgramName :
                        Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
                }
                return m_ProgramName;
            }
            set { m_ProgramName = value; }
        }

        /// <summary>
        /// Reset to null at the start of each Execute and set only after parsing succeeds, so after
        /// a failed call it is null.
        /// </summary>
        public CommandDescription CurrentDescription    { get; private set; }

        /// <summary>
        /// The positional arguments left after option parsing and wildcard expansion; like
        /// CurrentDescription, it is null after a failed Execute.
        /// </summary>
        public IList<string>      CurrentArguments      { get; private set; }

        /// <summary>
        /// ParseOptions calls this after all switches are consumed but before the required and
        /// non-blank checks. A handler that sets Value can therefore satisfy CannotBeBlank, and one
        /// that sets Specified can satisfy Required.
        /// </summary>
        public Action<CommandDescription> PostProcessOptions
                                                        { get; set; }

        /// <summary>
        /// The Usage messages are printed to Output.  Normally, it will go either to Console.Out, if
        /// running for real, or to some in-memory storage if we're doing "/?" or if parsing fails.
        /// </summary>
        public TextWriter Output = Console.Out;

        /// <summary>
        /// Wraps the single command in an array so it gets the same duplicate-option check as the
        /// list form.
        /// </summary>
        public CommandLineParser(string name, CommandDescription cmd) : this(name, new CommandDescription[] { cmd })
        {
        }

        /// <summary>
        /// The name is stored through ProgramName, so a null name falls back to the lazy
        /// entry-assembly lookup.
        /// </summary>
        public CommandLineParser(string name, IEnumerable<CommandDescription> cmd)
        {
            ProgramName = name;
            Commands = cmd;

            foreach (var cmdDesc in cmd)
            {
                // Label options are left out of the check; grouping uses the exact OptionName, and
                // any name that occurs more than once is collected for the assertion message.
                var dupes = cmdDesc.Options.Where(opt => !(opt is CommandLineOptionLabel)).GroupBy(x => x.OptionName).Where(g => g.Count() > 1).Select(y => y.Key).ToList();
                if (dupes.Any())
                    DebuggingNoTranslate.AlwaysAssert(false, "Have duplicate option(s) in command {0}: {1}", cmdDesc.Name, dupes.CslString());
            }
        }

        /// <summary>
        /// Leaves Commands null, so it must be assigned before Execute is called.
        /// </summary>
        public CommandLineParser()
        {
        }

        #region Option Verification

        /// <summary>
        /// Asserts that every given option was specified; the message joins the missing names with
        /// ", /", so missing A and B read as "A, /B" after the format's own prefix.
        /// </summary>
        public static void RequireOptions(string nm, params CommandLineOption[] opts)
        {
            var missing = opts.Where(opt => !opt.Specified).Select(opt => opt.OptionName).ToList();
            Debugging.AlwaysAssertNoStack(UtilityError.Requires, !missing.Any(), nm, missing.ConcatenateToString(", /"));
        }

        /// <summary>
        /// Counts the specified options; zero or two or more fail, and the message lists every
        /// candidate, not only the specified ones.
        /// </summary>
        public static void RequireExactlyOneOfOptions(string nm, params CommandLineOption[] opts)
        {
            var total = opts.Count(opt => opt.Specified);
            Debugging.AlwaysAssertNoStack(UtilityError.RequiresExactlyOneOf, total == 1, nm, opts.Select(opt => opt.OptionName).ConcatenateToString(", /"));
        }

        /// <summary>
        /// Like the exactly-one check, except that zero specified options pass.
        /// </summary>
        public static void RequireAtMostOneOfOptions(string nm, params CommandLineOption[] opts)
        {
            var total = opts.Count(opt => opt.Specified);
            Debugging.AlwaysAssertNoStack(UtilityError.RequiresAtMostOneOf, total <= 1, nm, opts.Select(opt => opt.OptionName).ConcatenateToString(", /"));
        }

#endregion

        /// <summary>
        /// A value is missing when it is null or an empty string; an int 0 or an empty list counts
        /// as present.
        /// </summary>
        private bool MissingValue(CommandLineOption opt)
        {
            object o = opt.Value;
            return (o == null) || (o is string && ((string)o).IsNullOrEmpty());
        }

        /// <summary>
        /// "/x" and "-x" are switches, but a token starting with "//" is positional. A value such
        /// as "-5" after a non-bool switch is still taken as that option's value, because values
        /// are read without this check.
        /// </summary>
        private bool IsSwitch(string arg)
        {
            return (arg.StartsWith("/") || arg.StartsWith("-")) && !arg.StartsWith("//");
        }

        /// <summary>
        /// Parse options from the token stream.  Tokens that do not start with a "-" or a "/" are returned to the args list.   
        /// </summary>
        /// <param name="args"></param>
        /// <param name="desc"></param>
        private IList<string> ParseOptions(IList<string> args, CommandDescription desc, Action<string> errorHander)
        {
            // Resetting every option first keeps values from an earlier parse of the same
            // description out of this one; Specified later tells explicit values apart from
            // defaults.
            foreach (CommandLineOption opt in desc.Options)
            {
                opt.Value = opt.DefaultValue;
                opt.Specified = false;
            }

            string subCommand = null;
            // A subcommand is taken only when the description declares subcommands and the first
            // token is not a switch. It is removed here so the switches after it can be parsed,
            // and it is put back at the front of the remaining arguments later.
            if (desc.SubCommands != null && desc.SubCommands.Any() &&
                args.Any() && !IsSwitch(args.First()))      
            {
                subCommand = args.First();
                args = args.Skip(1).ToList();
            }

            // After the loop, i is the index of the first non-switch token, where the positional
            // arguments begin.
            int i; // we're using this later.
            // Parsing stops at the first non-switch token, so in "file /x" the "/x" is left as a
            // positional argument.
            for (i = 0; i < args.Count && IsSwitch(args[i]); i++)
            {
                string cmd = args[i].Substring(1);

                bool boolVal = true;
                string boolCmd = null;
                // "/noVerbose" gives boolCmd "Verbose" and boolVal false, but the negation is used
                // only if the full token matches no option.
                if (cmd.StartsWith("no", StringComparison.InvariantCultureIgnoreCase))
                {
                    boolCmd = cmd.Substring(2);
                    boolVal = false;
                }

                // The next token is the candidate value whether or not it looks like a switch.
                bool notLast = (i < args.Count - 1);
                string next = notLast ? args[i + 1] : null;

                // A case-insensitive prefix match, so "/temp" matches "Template" and every option
                // whose name starts with the typed text is a candidate; options with a null name
                // are skipped.
                var opts = desc.Options.Where(op => op.OptionName != null && op.OptionName.ToLowerInvariant().StartsWith(cmd.ToLowerInvariant(), false, CultureInfo.InvariantCulture)).ToList();

                // A "no" prefix is tried as a negation only when the whole token matched nothing,
                // so an option whose name really starts with "no" still wins; the fallback
                // considers bool and bool? options.
                if (opts.Any() == false && boolCmd != null)
                {
                    opts = desc.Options.Where(op => (op.OptionType == typeof(bool) || op.OptionType == typeof(bool?)) && op.OptionName.ToLowerInvariant().StartsWith(boolCmd.ToLowerInvariant(), false, CultureInfo.InvariantCulture)).ToList();
                    // cmd is replaced with the name without "no" so the exact-match filter below
                    // compares against the real option name.
                    cmd = boolCmd;
                }

                // For example, "/t" against options T and Template filters down to T, while "/x"
                // against Xa and Xb leaves no exact match and is reported as ambiguous.
                if (opts.Count() > 1)
                {
                    // we got more than one match, so we try to select only ones that match exactly.  This is needed for commands
                    // where we may have /T and /Template

                    opts = opts.Where(op => op.OptionName != null && StringUtilities.EqualsInvariantIgnoreCase(op.OptionName, cmd)).ToList();
                    if (!opts.Any())
                    {
                        errorHander(string.Format("Ambiguous option: '{0}'", args[i]));
                        return null;
                    }
                }

                if (!opts.Any())
                {
                    // The error lists every named option with a leading slash, sorted and
                    // word-wrapped, to show what the command accepts.
                    string names = desc.Options.Where(o1 => o1.OptionName != null).Select(o1 => "/" + o1.OptionName).OrderBy(a => a).ConcatenateToString(", ");
                    errorHander(string.Format("Unrecognized option: '{0}'.  Valid options for '{1}':\r\n{2}", args[i], desc.Name, names.WordWrap(0, 4)));
                    return null;
                }

                // Past the filters, the first remaining candidate is used.
                CommandLineOption opt = opts.First();
                // Bool and bool? switches take no value token, so "/Verbose false" sets true and
                // leaves "false" as a positional argument; only the "no" prefix sets false.
                if (opt.OptionType == typeof(bool))
                {
                    opt.Value = boolVal;
                }
                else if (opt.OptionType == typeof(bool?))
                {
                    opt.Value = boolVal;
                }
                else
                {
                    // Every other type needs a following token, and a switch in last position is
                    // an error.
                    if (!notLast)
                    {
                        errorHander(string.Format("'{0}' requires an argument", args[i]));
                        return null;
                    }
                    else if (opt.OptionType == typeof(int))
                    {
                        int ival;
                        if (!int.TryParse(next, out ival))
                        {
                            errorHander(string.Format("Cannot parse '{0}' as an integer", next));
                            return null;
                        }
                        i++;
                        opt.Value = ival;
                    }
                    else if (opt.OptionType == typeof(int?))
                    {
                        // An empty token clears the value, so passing "" after the switch sets
                        // null; any other text must parse as an int.
                        if (next.IsNullOrEmpty())
                            opt.Value = null;
                        else
                        {
                            int ival;
                            if (int.TryParse(next, out ival))
                                opt.Value = ival;
                            else
                            {
                                errorHander(string.Format("Cannot parse '{0}' as an integer?", next));
                                return null;
                            }
                        }
                        // The value token is consumed in both the null and the parsed case.
                        i++;
                    }
                    else if (opt.OptionType == typeof(long))
                    {
                        long ival;
                        if (!long.TryParse(next, out ival))
                        {
                            errorHander(string.Format("Cannot parse '{0}' as a long", next));
                            return null;
                        }
                        i++;
                        opt.Value = ival;
                    }
                    else if (opt.OptionType == typeof(double))
                    {
                        double dval;
                        if (!double.TryParse(next, out dval))
                        {
                            errorHander(string.Format("Cannot parse '{0}' as a double", next));
                            return null;
                        }
                        i++;
                        opt.Value = dval;
                    }
                    else if (opt.OptionType == typeof(TimeSpan))
                    {
                        // A plain integer means seconds, so "90" gives 1 minute 30 seconds; only
                        // other text goes to TimeSpan.TryParse, as in "01:30:00", where "90" would
                        // otherwise be read as 90 days.
                        TimeSpan tsval;
                        int val;
                        if (int.TryParse(next, out val))
                            tsval = TimeSpan.FromSeconds(val);
                        else
                        {
                            TimeSpan ts;
                            if (TimeSpan.TryParse(next, out ts))
                            {
                                tsval = ts;
                            }
                            else
                            {
                                errorHander(string.Format("Cannot parse '{0}' as a TimeSpan", next));
                                return null;
                            }
                        }
                        i++;
                        opt.Value = tsval;
                    }
                    else if (opt.OptionType == typeof(DateTime))
                    {
                        DateTime dtm;
                        // DateTime.TryParse uses the current culture, so the accepted date order
                        // depends on the machine settings.
                        if (!DateTime.TryParse(next, out dtm))
                        {
                            errorHander(string.Format("Cannot parse '{0}' as a DateTime", next));
                            return null;
                        }
                        i++;
                        opt.Value = dtm;
                    }
                    else if (opt.OptionType == typeof(string))
                    {
                        // The text is taken as is, so "/Out /tmp" sets Out to "/tmp".
                        opt.Value = next;
                        i++;
                    }
                    else if (opt.OptionType == typeof(List<string>))
                    {
                        // Splits on commas, so "a,b" gives two items and an empty token gives a
                        // single empty item.
                        opt.Value = next.Split(',').ToList();
                        i++;
                    }
                    else if (opt.OptionType == typeof(Guid))
                    {
                        // The Guid constructor is used rather than a TryParse, so malformed text
                        // raises an exception from Execute instead of an error message.
                        opt.Value = new Guid(next);
                        i++;
                    }
                    else if (opt.OptionType.BaseType == typeof(Enum))
                    {
                        object tmp;
                        if (EnumUtilities.TryParseNamesOnly(opt.OptionType, next, out tmp))
                        {
                            opt.Value = tmp;
                            i++;
                        }
                        else
                        {
                            errorHander(string.Format("'{0}' is not a valid {1}.  Members are {2}", next, opt.OptionType.Name, string.Join(", ", Enum.GetNames(opt.OptionType))));
                            return null;
                        }
                    }
                    else {
                        // Any other type, including nullable types other than bool? and int?,
                        // stops parsing with an exception.
                        throw new TranslationException(TranslatableMessage.Create(UtilityException.UnsupportedOptionType, opt.OptionType.ToString()));
                    }
                }

                // Reached only after a successful conversion, so Specified means the user gave the
                // switch, not that a default applies.
                opt.Specified = true;
            }

            PostProcessOptions?.Invoke(desc);

            // A missing required option is reported but parsing continues, so the later checks can
            // add their own messages; Execute still fails because the callback raises its error
            // flag.
            var missingOpts = desc.Options.Where(o => !o.Specified && (o.Flags & CommandOptionFlag.Required) == CommandOptionFlag.Required);
            if (missingOpts.Any())
            {
                errorHander(string.Format("Missing required option(s): /{0}", string.Join(", /", missingOpts.Select(c => c.OptionName).ToArray())));
            }

            // The check reads Value, so an option with a non-empty default passes even when it was
            // not specified.
            var missingVals = desc.Options.Where(o => (o.Flags.HasFlag(CommandOptionFlag.CannotBeBlank) && MissingValue(o)));
            if (missingVals.Any())
            {
                errorHander(string.Format("Missing values(s): /{0}", string.Join(", /", missingVals.Select(c => c.OptionName).ToArray())));
            }

            // The subcommand removed at the start is put back as the first remaining argument.
            IList<string> unexpandedRemaining = args.Skip(i).ToList();
            if (subCommand != null)
                unexpandedRemaining.Insert(0, subCommand);

            if (desc.SubCommands != null && desc.SubCommands.Any())
            {
                // The first remaining token must equal one of the declared subcommands, ignoring
                // case, so "start" matches "Start"; if it does not, parsing stops.
                if (!unexpandedRemaining.Any() || !desc.SubCommands.Any(sc => sc.EqualsInvariantIgnoreCase(unexpandedRemaining.First())))
                {
                    errorHander(string.Format("'{0}' expects one of the following subcommands: {1}", desc.Name, desc.SubCommands.CslString()));
                    return null;
                }
            }

            List<string> remaining = new List<string>();
            foreach (var a in unexpandedRemaining)
            {
                if (a.Contains('*') && desc.ExpandWildcards)
                {
                    /// Emulate *nix command line behavior and make wildcards work
                    string dir = Path.GetDirectoryName(a);
                    string file = Path.GetFileName(a);
                    if (string.IsNullOrEmpty(dir))
                        dir = ".";
                    var exp1 = Directory.GetFiles(dir, file, SearchOption.TopDirectoryOnly);
                    if (exp1.Length == 0)
                    {
                        errorHander(string.Format("{0} does not match any files", a));
                    }
                    remaining.AddRange(exp1);
                }
                else
                    remaining.Add(a);
            }

            // The count is checked after expansion, so "*.txt" matching three files counts as
            // three. The wording depends on the limits: MaxArgs 0 means none allowed, int.MaxValue
            // means only a minimum, equal limits mean an exact count, and otherwise a range, as in
            // "Expect from 1 to 3 arguments but have 4."
            if (desc.MinArgs > remaining.Count || remaining.Count > desc.MaxArgs)
            {
                if (desc.MaxArgs == 0)
                {
                    errorHander(string.Format("No additional arguments allowed but have {0}.", remaining.Count));
                }
                else if (desc.MaxArgs == int.MaxValue)
                {
                    errorHander(string.Format("Expect at least {0} arguments but only have {1}.", desc.MinArgs, remaining.Count));
                }
                else if (desc.MaxArgs == desc.MinArgs)
                {
                    errorHander(string.Format("Expect to have {0} arguments but have {1}.", desc.MinArgs, remaining.Count));
                }
                else
                {
                    errorHander(string.Format("Expect from {0} to {1} arguments but have {2}.", desc.MinArgs, desc.MaxArgs, remaining.Count));
                }
            }

            // The list is returned even when errors were reported above, so callers must rely on
            // the error callback, not on a null result.
            return remaining;
        }

        /// <summary>
        /// Builds the switch text shown in usage: bool Verbose gives "[no]Verbose", bool? gives
        /// "[no]Verbose?", int? Count gives "Count &lt;Int32?&gt;", and a string list gives "Files
        /// &lt;string[,...]&gt;".
        /// </summary>
        string GetOptionLabel(CommandLineOption a)
        {
            bool isNullable = Nullable.GetUnderlyingType(a.OptionType) != null;
            Type t = Nullable.GetUnderlyingType(a.OptionType) ?? a.OptionType;
            string q = isNullable ? "?" : "";

            if (t == typeof(bool))
                return "[no]" + a.OptionName + q;
            else
            {
                string arg = t.Name.ToString();
                if (a.OptionType == typeof(List<string>))
                    arg = "string[,...]";
                return a.OptionName + " <" + arg + q + ">";
            }
        }

        /// <summary>
        /// With one command, the header shows that command's name and description; with several, it
        /// shows generic forms. includeOptions adds each command's option list, and searchFilter
        /// restricts output to commands whose name, description or long description matches it.
        /// </summary>
        public void Usage(IEnumerable<CommandDescription> commands, bool includeOptions, string searchFilter)
        {
            int commandCount = commands.Count();
            if (commands.Count() == 1)
            {
                Output.WriteLine("Usage:  {0} {1} {2}", ProgramName, commands.First().Name, commands.First().Description);
            }
            else
            {
                Output.WriteLine("Usage:  {0} <command> [command opts]", ProgramName);
                Output.WriteLine("Usage:  {0} /? | /?? | /?search | /??search   -  for a list of commands.  ?? includes all details.", ProgramName);
                Output.WriteLine("        Use a 'search' term to look for commands with a name or description matching the search term.");
                Output.WriteLine("        Example '" + ProgramName + " /?host' to find all commands with 'host' as part of their name or description.");
            }
            if (!includeOptions)
                Output.WriteLine("        {0} <command> /? -  for a list of options for a specific command\r\n", ProgramName);

            // Documentation is written only when more than one command is passed in.
            if (!string.IsNullOrEmpty(Documentation) && commands.Count() > 1)
            {
                Console.WriteLine(StringUtilities.Chomp(Documentation));
                Console.WriteLine();
            }

            // first tracks whether anything has been printed yet; it puts blank lines between
            // commands and, at the end, triggers the no-match message.
            bool first = true;
            foreach (CommandDescription cmd in commands)
            {
                /// if a searchFilter is provided on the command line, such as /?series, filter the command descriptions
                if (searchFilter != null)
                {
                    // The filter is a regular expression with case ignored, so "/?a.b" also
                    // matches "axb" and regex metacharacters in a search term are not literal.
                    if (!Regex.IsMatch(cmd.Name, searchFilter, RegexOptions.IgnoreCase)
                        && !Regex.IsMatch(cmd.Description ?? "", searchFilter, RegexOptions.IgnoreCase)
                        && !Regex.IsMatch(cmd.LongDescription ?? "", searchFilter, RegexOptions.IgnoreCase))
                        continue;
                }

                if (!first)
                    Output.WriteLine();
                first = false;

                // With a single command, the name line is skipped because the header already shows
                // it.
                if (commandCount != 1)
                {
                    Output.WriteLine("  {0} {1}", cmd.Name, cmd.Description);
                }

                if (cmd.SubCommands != null && cmd.SubCommands.Any())
                {
                    Output.WriteLine("    Subcommands: {0}", cmd.SubCommands.CslString());
                }

                if (!string.IsNullOrEmpty(cmd.LongDescription))
                {
                    // Every line of the long description is indented four spaces by replacing each
                    // newline with a newline plus indent.
                    string desc = StringUtilities.Spaces(4) + cmd.LongDescription;
                    desc = desc.Replace("\n", "\n" + StringUtilities.Spaces(4));
                    Output.WriteLine(desc);
                }

                if (cmd.Options.Any() && includeOptions)
                {
                    // The width is the widest visible label plus one, so the bracketed defaults
                    // line up: for labels "Count <Int32>" (13) and "[no]Verbose" (11) the width is
                    // 14, giving one and three spaces of padding.
                    var maxOptLen = cmd.Options.Where(o => !o.Flags.HasFlag(CommandOptionFlag.HideInUsage)).Max(opt => GetOptionLabel(opt).Length + 1);

                    foreach (var opt in cmd.Options.Where(o => !o.Flags.HasFlag(CommandOptionFlag.HideInUsage)))
                    {
                        string lbl = GetOptionLabel(opt);

                        // An option typed void prints only its description, indented four spaces,
                        // with no switch or default.
                        if (opt.OptionType != typeof(void))
                        {
                            // The default is shown in brackets after the label, and a list default
                            // is joined with commas.
                            var v = opt.DefaultValue;
                            if (v is List<string>)
                                v = ((List<string>)v).ConcatenateToString(",");
                            Output.WriteLine("    /{0}{1} [{2}]", lbl, StringUtilities.Spaces(maxOptLen - lbl.Length), v);

                            if (!string.IsNullOrEmpty(opt.Description))
                            {
                                string od = StringUtilities.Spaces(8) + opt.Description;
                                od = od.Replace("\n", "\n" + StringUtilities.Spaces(8));
                                Output.WriteLine(od);
                            }
                        }
                        else
                        {
                            Output.WriteLine("    {0}", opt.Description);
                        }
                    }
                }
            }

            if (first && !StringUtilities.IsNullOrWhiteSpace(searchFilter)) // we didn't find any commands
            {
                Console.WriteLine("No commands found that match: {0}", searchFilter);
            }
        }


        /// <summary>
        /// Writes an outer group titled with the entry assembly's file name, taken directly rather
        /// than from ProgramName. Each label command closes any open inner group and starts a new
        /// one, and every other command becomes a Command element whose command attribute is the
        /// program name followed by the command name. For example, a label Build followed by
        /// compile and link gives one inner group holding two commands.
        /// </summary>
        private void CommandXML(IEnumerable<CommandDescription> Commands)
        {
            string cmd = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            bool haveGroup = false;
            Output.WriteLine("<CommandGroup title=\"{0}\">", cmd);
            foreach (CommandDescription i in Commands)
            {
                if (i.IsLabel)
                {
                    if (haveGroup)
                        Output.WriteLine("</CommandGroup>");
                    Output.WriteLine("<CommandGroup title=\"{0}\">", i.Name);
                    haveGroup = true;
                }
                else
                {
                    Output.WriteLine("<Command title=\"{0}\" command=\"{1} {0}\" enter=\"false\" />", i.Name, cmd);
                }
            }
            if (haveGroup)
                Output.WriteLine("</CommandGroup>");
            Output.WriteLine("</CommandGroup>");
        }

        /// <summary>
        /// Names match ignoring case; a command with a null name never matches here and is reached
        /// only through the nameless fallback.
        /// </summary>
        private bool CommandNameMatches(CommandDescription cmd, string nm)
        {
            return cmd.Name != null && StringUtilities.EqualsInvariantIgnoreCase(cmd.Name, nm);
        }

        public bool Execute(IList<string> args, bool parseOnly = false)
        {
            CurrentDescription = null;
            CurrentArguments = null;

            CommandDescription cmd = null;

            // A single "@path" argument makes the file the argument source: the file must exist,
            // lines are trimmed, and blank lines and lines starting with "#" are dropped.
            if (args.Count == 1 && args[0].StartsWith("@"))
            {
                string name = args[0].Substring(1);
                Debugging.AlwaysAssertNoStack(UtilityError.CommandArgumentFileNotFound, File.Exists(name), name);
                args = File.ReadAllLines(name).Select(ln => ln.Trim()).Where(ln => ln.Length > 0 && !ln.StartsWith("#")).ToList();
                // allow the actual args to be raw -Raw -MinPercent 5, etc., as would be appropriate for a command when specified
                // on the command line.  This allow us to us look at the job log and use that as a script file.
                for (int i = 0; i < args.Count; i++)
                {
                    // Only lines that start like switches are split, so a positional line
                    // containing spaces stays one argument.
                    if (args[i].StartsWith("-") || args[i].StartsWith("/"))
                    {
                        string[] arr = args[i].Split(' ', '\t');
                        if (arr.Length != 1)
                        {
                            // The line is replaced by its non-empty pieces in their original
                            // order, with k counting insertions so that empty pieces from repeated
                            // whitespace are skipped; "-a  b" becomes "-a" and "b".
                            args.RemoveAt(i);
                            int k = 0;
                            for (int j = 0; j < arr.Length; j++)
                            {
                                string a = arr[j];
                                if (a.Length != 0)
                                {
                                    args.Insert(i + k, a);
                                    k++;
                                }
                            }
                        }
                    }
                }
            }

            if (args.Count > 0)
            {
                // Label entries are skipped, so a label's name can never be run as a command.
                cmd = Commands.FirstOrDefault(o => CommandNameMatches(o, args[0]) && !o.IsLabel);
            }
            if (cmd == null)
            {
                /// This allows a command to use the first arg as a switch.  <command> /switch   etc.
                cmd = Commands.FirstOrDefault(o => o.Name == null && !o.IsLabel);
            }
            // With no command found, "/??host" shows details filtered by "host", "/?" alone shows
            // the summary, and "/CommandXML" is honoured only when no help switch is present. An
            // unknown command name prints an error, and shows full options only when there is
            // exactly one command.
            if (cmd == null)
            {
                bool showDetails = false;
                string optStr = args.FirstOrDefault(x => x.StartsWith("/?"));
                string searchStr = null;
                if (optStr != null)
                {
                    if (optStr.StartsWith("/??"))
                    {
                        showDetails = true;
                        searchStr = StringUtilities.EmptyAsNull(optStr.Substring(3));
                    }
                    else
                        searchStr = StringUtilities.EmptyAsNull(optStr.Substring(2));
                }
                else
                {
                    if (args.Contains("/CommandXML"))
                    {
                        CommandXML(Commands);
                        return false;
                    }
                    if (args.Any())
                    {
                        Output.WriteLine("Unrecognized command: '{0}'", args[0]);
                        showDetails = (Commands.Count() == 1);
                    }
                }

                Usage(Commands, showDetails, searchStr);
                return false;
            }

            // A named command consumes the first argument as its name.
            IList<string> cmdargs = cmd.Name != null ? args.Skip(1).ToList() : args.ToList();
            bool error = false;
            if (cmdargs.Any())
            {
                // Help is recognised only as the first token after the command name; it prints
                // that command's full usage and counts as not executed.
                if (cmdargs[0] == "/?" || cmdargs[0] == "-?")
                {
                    Usage(new CommandDescription[] { cmd }, true, null);
                    return false;
                }
            }

            // The callback writes each message and raises the flag; because ParseOptions can
            // report errors without returning null, the flag decides success.
            IList<string> newargs = ParseOptions(cmdargs, cmd, msg =>
            {
                Output.WriteLine(msg);
                error = true;
            });
            if (error)
                return false;

            CurrentDescription = cmd;
            CurrentArguments = newargs;

            /// In order to facilitate things like Lorsalia.Job.Library.ConsoleCommands.Main putting up a command to the job, etc.
            if (!parseOnly && cmd.CommandHandler != null)
                cmd.CommandHandler(cmd, newargs);
            return true;
        }

        /// <summary>
        /// Wraps the single command in an array and uses the list overload.
        /// </summary>
        public static bool Execute(CommandDescription cmd, string[] args)
        {
            return Execute(new CommandDescription[] { cmd }, args);
        }

        public static bool Execute(IList<CommandDescription> cmds, string[] args, Action<CommandDescription> postProcess = null, string documentation = null)
        {
            // Every command must have a handler, because this path always runs the selected
            // command.
            Debugging.AlwaysAssert(UtilityError.AllCommandsMustHaveACommandhander, cmds.All(c => c.CommandHandler != null));
            // A null name leaves ProgramName to the lazy entry-assembly lookup.
            CommandLineParser clp = new CommandLineParser(null, cmds);
            if (postProcess != null)
            {
                // Adding to a null delegate simply assigns the handler.
                clp.PostProcessOptions += postProcess;
            }
            clp.Documentation = documentation;
            return clp.Execute(args);
        }

        private static List<string> PrepareCommandLine(IList<CommandLineOption> Options, bool onlySpecified = false)
        {
            List<string> rslt = new List<string>();
            foreach (var opt in Options.Where(opt => (!onlySpecified || opt.Specified)))
            {
                if (!string.IsNullOrEmpty(opt.OptionName))
                {
                    if (opt is CommandLineOption<bool>)
                    {
                        if (((CommandLineOption<bool>)opt).Value)
                        {
                            rslt.Add("/" + opt.OptionName);
                        }
                        else
                        {
                            rslt.Add("/no" + opt.OptionName);
                        }
                    }
                    else if (opt is CommandLineOption<List<string>>)
                    {
                        rslt.Add("/" + opt.OptionName);
                        var lst = ((List<string>)opt.Value);
                        if (lst.Any())
                        {
                            rslt.Add(lst.ConcatenateToString(","));
                        }
                        else
                        {
                            rslt.Add("<none>");
                        }
                    }
                    else
                    {
                        rslt.Add("/" + opt.OptionName);
                        string arg = opt.Value.ToString();
                        rslt.Add(arg);
                    }
                }
            }
            return rslt;
        }

        /// <summary>
        /// Joins the tokens with spaces and quotes any token that is blank or contains a space, so
        /// "/Out" and "C:\My Files" become /Out "C:\My Files".
        /// </summary>
        public static string MakeCommandLine(IList<CommandLineOption> Options, bool onlySpecified = false)
        {
            var col = PrepareCommandLine(Options, onlySpecified);

            string rslt = string.Empty;
            foreach (var s in col)
            {
                if (rslt.Length > 0)
                    rslt += " ";
                if (StringUtilities.IsNullOrWhiteSpace(s) || s.Contains(' '))
                    rslt += '"' + s + '"';
                else
                    rslt += s;
            }
            return rslt;
        }

        public static string MakeCommandLine(IEnumerable<string> args)
        {
            return MakeCommandLineQuotable(null, args);
        }


        /// <summary>
        /// A null argument becomes an empty string, still separated by a space, and an empty
        /// argument becomes a pair of quotes. Any argument containing a space, ^, &amp;, &lt;, &gt;
        /// or one of the extra characters is wrapped in quotes, so "a b", "x&amp;y" and "z" give "a
        /// b" "x&amp;y" z.
        /// </summary>
        public static string MakeCommandLineQuotable(string additionalQuotable, IEnumerable<string> args)
        {
            var charactersRequiringQuotes = new char[] { ' ', '^', '&', '<', '>' };

            if (additionalQuotable != null)
            {
                charactersRequiringQuotes = charactersRequiringQuotes.Concat(additionalQuotable.ToCharArray()).ToArray();
            }

            return args.Select(a =>
            {
                if (a == null)
                    return "";
                if (a == "")
                    return "\"\"";
                /// https://ss64.com/nt/syntax-esc.html  This details what characters require quotes on the command line.
                if (a.IndexOfAny(charactersRequiringQuotes) != -1)
                    a = "\"" + a + "\"";
                return a;
            }).ConcatenateToString(" ");
        }

        /// <summary>
        /// The cast makes the IEnumerable&lt;string&gt; overload bind; without it, a string[] would
        /// bind to this params overload again and call itself.
        /// </summary>
        public static string MakeCommandLine(params string[] args)
        {
            return MakeCommandLine(args as IEnumerable<string>);
        }

        /// <summary>
        /// Returns the same tokens as PrepareCommandLine without any quoting, one argument per
        /// element.
        /// </summary>
        public static string[] MakeCommandLineArray(IList<CommandLineOption> Options, bool onlySpecified = false)
        {
            var col = PrepareCommandLine(Options, onlySpecified);
            string[] rslt = new string[col.Count];

            for (int i = 0; i < col.Count; i++)
            {
                rslt[i] = col[i];
            }
            return rslt;
        }

        /// <summary>
        /// Sets the value of each option to its default value.
        /// Call this before reusing a command structure obtained from
        /// a functional source such as lambda function.
        /// </summary>
        /// <param name="cmds">an array of command to default</param>
        public static void SetValuesFromDefaults(CommandDescription[] cmds)
        {
            foreach (var cmd in cmds)
                SetValuesFromDefaults(cmd.Options);
        }

        /// <summary>
        /// Sets the value of each option to its default value.
        /// Call this before reusing a command structure obtained from
        /// a functional source such as lambda function.
        /// </summary>
        /// <param name="options">a list of options to string</param>
        public static void SetValuesFromDefaults(IEnumerable<CommandLineOption> options)
        {
            foreach (var opt in options)
                opt.Value = opt.DefaultValue;
        }

        /// <summary>
        /// A leading quote marks the program name up to the next quote, so "\"C:\Program
        /// Files\x.exe\" /a b" gives the program C:\Program Files\x.exe and the arguments "/a b".
        /// With no closing quote, the rest of the line is the program. An unquoted name ends at the
        /// first whitespace, and null or blank input gives two empty strings.
        /// </summary>
        private static void SplitCommandLine(string cmdLine, out string program, out string args)
        {
            cmdLine = cmdLine ?? "";
            cmdLine = cmdLine.Trim();
            if (string.IsNullOrEmpty(cmdLine))
            {
                program = args = "";
                return;
            }

            if (cmdLine[0] == '"') /// program name is quoted
            {
                int end = cmdLine.IndexOf('"', 1);
                if (end == -1)
                {
                    program = cmdLine.Substring(1).Trim();
                    args = "";
                }
                else
                {
                    program = cmdLine.Substring(1, end - 1).Trim();
                    args = cmdLine.Substring(end + 1).Trim();
                }
            }
            else
            {
                int i = 0;
                while (i < cmdLine.Length && !char.IsWhiteSpace(cmdLine[i]))
                    i++;
                program = cmdLine.Substring(0, i);
                args = cmdLine.Substring(i).Trim();
            }
        }

        /// <summary>
        /// Creates a new command line, starting the new program.  The program name may be quoted or not, but with spaces can only be quoted.  
        /// Arguments that follow may have variable substitution applied via <see cref="StringUtilities.ExpandVariables(string, string, IDictionary{string, object}, Func{string, object})"/>
        /// </summary>
        /// <param name="originalCommandLine">The original command line, with which <paramref name="newProgramName"/> is being substituted.  It may also be used for variable substitution.</param>
        /// <param name="newProgramName">The name of the new program.  It may or may not be quoted.   If it is null, gets the program name from the <paramref name="originalCommandLine"/></param>
        /// <param name="substs">The substitution values to use for <see cref="StringUtilities.ExpandVariables(string, string, IDictionary{string, object}, Func{string, object})"/>.  It may or may not be null.</param>
        /// <param name="errorAction">Action to execute on errors. May not be null.  See <see cref="StringUtilities.ExpandVariables(string, string, IDictionary{string, object}, Func{string, object})"/>.</param>
        /// <returns></returns>
        public static string GenerateCommandLine(string originalCommandLine, string newProgramName, IDictionary<string, object> substs, Func<string, object> errorAction)
        {
            // The arguments always come from the original line. The program comes from
            // newProgramName, or from the original line with its quotes removed, and is quoted
            // again if it contains a space. Only non-empty arguments go through ExpandVariables
            // with VARIABLE_DOLLAR_CURLY.
            string a = CommandLineArgs(originalCommandLine);

            newProgramName = (newProgramName ?? CommandLineProgram(originalCommandLine)).Trim();
            if (newProgramName.Contains(" "))
            {
                newProgramName = "\"" + newProgramName + "\"";
            }

            if (!string.IsNullOrEmpty(a))
            {
                a = StringUtilities.ExpandVariables(a, StringUtilities.VARIABLE_DOLLAR_CURLY, substs, errorAction);
                return newProgramName + " " + a.Trim();
            }
            else
            {
                return newProgramName;
            }
        }

        public static string CommandLineProgram(string commandLine)
        {
            string rslt, toss;
            SplitCommandLine(commandLine, out rslt, out toss);
            return rslt;
        }

        public static string CommandLineArgs(string commandLine)
        {
            string toss, rslt;
            SplitCommandLine(commandLine, out toss, out rslt);
            return rslt;
        }

        /// <summary>
        /// Checks only that the number of double quotes is even, so a line with a single quote such
        /// as a "b c is invalid.
        /// </summary>
        public static bool IsValidCommandLine(string cmdLine)
        {
            return (cmdLine ?? "").Count(c => c == '"') % 2 == 0;
        }

        /// <summary>
        /// A token that starts with a quote runs to the next quote and is added without the quotes,
        /// so "" yields an empty token. Any other token runs to the next space or tab, so a quote
        /// inside it is kept literally. " /x \"a b\" c" gives /x, a b and c. An unclosed quote
        /// asserts when throwIfError is set and otherwise returns null.
        /// </summary>
        public static List<string> ParseCommandLine(string cmdLine, bool throwIfError = true)
        {
            List<string> lst = new List<string>();

            int i = 0;
            while (i < cmdLine.Length && char.IsWhiteSpace(cmdLine[i]))
                i++;
            if (i == cmdLine.Length)
                return lst;
            while (i < cmdLine.Length)
            {
                if (cmdLine[i] == '"')
                {
                    int j = cmdLine.IndexOf('"', i + 1);
                    if (j == -1)
                    {
                        Debugging.AlwaysAssertNoStack(UtilityError.MissingCloseQuoteIn, !throwIfError, cmdLine);
                        return null;
                    }
                    lst.Add(cmdLine.Substring(i + 1, j - i - 1));
                    i = j + 1;
                    while (i < cmdLine.Length && char.IsWhiteSpace(cmdLine[i]))
                        i++;
                }
                else
                {
                    // The search starts at i + 1 because the character at i is already known not
                    // to be whitespace.
                    int j1 = cmdLine.IndexOf(' ', i + 1);
                    int j2 = cmdLine.IndexOf('\t', i + 1);
                    int j;
                    // IndexOf returns -1 when a separator is absent, so Max picks the one that was
                    // found; with both present, Min takes the nearer, as in "ab\tc d" where the
                    // tab at 2 beats the space at 4.
                    if (j1 == -1 && j2 == -1)
                        j = cmdLine.Length;
                    else if (j1 == -1 || j2 == -1)
                        j = Math.Max(j1, j2);
                    else
                        j = Math.Min(j1, j2);
                    lst.Add(cmdLine.Substring(i, j - i));
                    i = j;
                    while (i < cmdLine.Length && char.IsWhiteSpace(cmdLine[i]))
                        i++;
                }
            }

            return lst;
        }
    }
}
