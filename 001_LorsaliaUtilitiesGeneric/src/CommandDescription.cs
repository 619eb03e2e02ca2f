using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Descriptor for a method that can be invoked at the console via a command loop
    /// </summary>
    public class CommandDescription
    {
        /// <summary>
        /// The name of the command
        /// </summary>
        public string Name;

        /// <summary>
        /// True if this command is only a label in help
        /// </summary>
        public bool IsLabel {get;set;}

        /// <summary>
        /// What to do when the command is invoked
        /// </summary>
        public Action<CommandDescription, IList<string>> CommandHandler;

        public CommandDescription()
        {
            IsLabel = false;
        }

        /// <summary>
        /// Commands and their optoins that are understood by this command.  These will be "pre-chewed" by
        /// the command line parser.  Each option must have a distinct name and an OptionType.
        /// </summary>
        public IList<CommandLineOption> Options = new List<CommandLineOption>();

        /// <summary>
        /// Lookup an option by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CommandLineOption Lookup(string name)
        {
            // Matches the first option whose name is exactly equal, case included. A missing name
            // is reported through AlwaysAssert, with the name passed along.
            var ret = Options.FirstOrDefault(opt => opt.OptionName == name);
            Debugging.AlwaysAssert(UtilityError.NoOptionNamed, ret != null, name);
            return ret;
        }

        /// <summary>
        /// Typed lookup of an option by name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public CommandLineOption<T> Lookup<T>(string name)
        {
            var ret = Options.FirstOrDefault(opt => opt.OptionName == name);
            Debugging.AlwaysAssert(UtilityError.NoOptionNamed, ret != null, name);
            // Casting through object lets this compile for any T. It fails at run time unless the
            // option was created as CommandLineOption<T> with this same T.
            return (CommandLineOption<T>)(object)ret;
        }

        /// <summary>
        /// Get the value of an option by name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public T GetOptionValue<T>(string name)
        {
            return (T)Lookup(name).Value;
        }

        /// <summary>
        /// T must be the option's declared type, because Lookup&lt;T&gt; casts to
        /// CommandLineOption&lt;T&gt;. The option is marked Specified as well as given the value.
        /// </summary>
        public void SetOptionValue<T>(string name, T value)
        {
            var opt = Lookup<T>(name);
            opt.Value = value;
            opt.Specified = true;
        }

        /// <summary>
        /// Text for help
        /// </summary>
        public string Description = "[options] <parameters> ...";

        public string LongDescription = "";

        public bool ExpandWildcards = true;

        /// <summary>
        /// Minimum number of arguments this command takes
        /// </summary>
        public int MinArgs;

        /// <summary>
        /// Maximum number of args this command takes
        /// </summary>
        public int MaxArgs;

        /// <summary>
        /// Place where commands can set values that keep processing state.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// List of subcommands
        /// </summary>
        public string[] SubCommands;
    }

    /// <summary>
    /// A command description that's only useful as a label in help
    /// </summary>
    public class CommandDescriptionLabel : CommandDescription
    {
        /// <summary>
        /// The default usage text is cleared, so a label carries only its name.
        /// </summary>
        public CommandDescriptionLabel(string label)
        {
            IsLabel = true;
            Name = label;
            Description = "";
        }
    }
}
