using System.Collections.Generic;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
    public static class CommandLineTools
    {
        /// <summary>
        /// First throws InvalidOperationException when no option has this exact, case-sensitive
        /// name. The cast throws when the stored value is not a T.
        /// </summary>
        public static T GetOptionValue<T>(this IEnumerable<CommandLineOption> options, string name)
        {
            return (T)options.First(opt => opt.OptionName == name).Value;
        }

        public static CommandLineOption GetOption(this IEnumerable<CommandLineOption> options, string name)
        {
            return options.First(opt => opt.OptionName == name);
        }
    }
}
