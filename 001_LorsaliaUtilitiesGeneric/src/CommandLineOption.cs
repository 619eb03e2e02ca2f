using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// A non-generic command line option so we can create list of them
    /// </summary>
    public class CommandLineOption
    {
        /// <summary>
        /// When these are set, Value reads and writes a bound field or property instead of m_Value.
        /// Only the expression-based Create sets them.
        /// </summary>
        protected Func<object> m_GetValue;
        protected Action<object> m_SetValue;
        object m_Value;

        /// <summary>
        /// Name of the option without the - and the =.  Should be unique per set of options but this is not checked.
        /// </summary>
        public string OptionName { get; set; }

        /// <summary>
        /// Declaring type of object for type conversions
        /// </summary>
        public Type OptionType { get; set; }

        /// <summary>
        /// Default value provided at program build time
        /// </summary>
        public object DefaultValue { get; set; }


        /// <summary>
        /// Create one of these
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <param name="description"></param>
        /// <param name="flags"></param>
        /// <param name="optionName"></param>
        /// <returns></returns>
        public static CommandLineOption<T> Create<T>(string name, T defaultValue, string description, CommandOptionFlag flags = CommandOptionFlag.None, string optionName = null)
        {
            return new CommandLineOption<T>(name, defaultValue, description, flags, optionName);
        }

        /// <summary>
        /// Create one of these using expressions so that it can be hooked up to something expressed as a member or field
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="container"></param>
        /// <param name="expression"></param>
        /// <param name="description"></param>
        /// <param name="optionName"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public static CommandLineOption<T> Create<T>(object container, Expression<Func<T>> expression, string description = "", string optionName = null, 
            CommandOptionFlag flags = CommandOptionFlag.None)
        {
            // The expression must be a plain member access such as () => obj.m_Count. Any other
            // body, e.g. () => x + 1, throws InvalidCastException here.
            var memberExpr = (MemberExpression)expression.Body;
            MemberInfo m = memberExpr.Member;

            optionName = optionName ?? m.Name;
            // A leading m_ is dropped, so field m_Timeout becomes option Timeout. This also
            // applies to an explicit optionName.
            if (optionName.StartsWith("m_")) optionName = optionName.Substring(2);

            if (m is PropertyInfo)
            {
                var property = m as PropertyInfo;
                var value = property.GetValue(container);
                // The member's current value becomes DefaultValue. Later reads and writes go
                // straight to the member on container, which may be null only for static members.
                return new CommandLineOption<T>(optionName, (T)property.GetValue(container), description, flags, null)
                {
                    m_GetValue = () => (T)property.GetValue(container),
                    m_SetValue = (val) => property.SetValue(container, val),
                };
            }
            else if (m is FieldInfo)
            {
                var field = m as FieldInfo;
                return new CommandLineOption<T>(optionName, (T)field.GetValue(container), description, flags, null)
                {
                    m_GetValue = () => (T)field.GetValue(container),
                    m_SetValue = (val) => field.SetValue(container, val),
                };
            }

            // Other member kinds are reported by the assert, and the caller then gets null.
            Debugging.AlwaysAssertNoStack(UtilityError.MustBeAMemberOrAField, false, m.Name);
            return null;
        }

        /// <summary>
        /// Current value of this option (if it's to be visible to the world outside of the command line parser)
        /// </summary>
        public object Value
        {
            get
            {
                // A bound option reads the live member on every access, so changes made outside
                // the parser are seen.
                return m_GetValue != null ? m_GetValue() : m_Value;
            }

            set
            {
                if (m_SetValue != null)
                {
                    m_SetValue(value);
                }
                else
                {
                    m_Value = value;
                }
            }
        }

        /// <summary>
        /// Was this option specified on the command line (could have been specified without a value) or set programatically
        /// </summary>
        public bool Specified { get; set; }

        /// <summary>
        /// Text for help
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Controls how option is parsed
        /// </summary>
        public CommandOptionFlag Flags { get; set; }

        protected CommandLineOption()
        {
        }

        /// <summary>
        /// Helper for changing IEnumerable<CommandLineOption> into something that can be mashed into a CommandDescription
        /// </summary>
        /// <param name="commandLineOptionOrList"></param>
        /// <returns></returns>
        internal static IList<CommandLineOption> CreateList(params object[] commandLineOptionOrList)
        {
            var options = new List<CommandLineOption>();

            foreach (Object o in commandLineOptionOrList)
            {
                if (o is CommandLineOption)
                {
                    options.Add(o as CommandLineOption);
                }
                else if (o is IEnumerable<CommandLineOption>)
                {
                    options.AddRange(o as IEnumerable<CommandLineOption>);
                }
                else
                {
                    // Only single options and sequences of options are accepted, in the order
                    // given. Anything else, null included, throws.
                    throw new TranslationException(TranslatableMessage.Create<object>(UtilityException.UnexpectedOptionValue, o));
                }
            }

            return options;
        }

        public override string ToString()
        {
            return string.Format("<CommandLineOption '{0}' '{1}'>", OptionName, Value);
        }
    }

    /// <summary>
    /// Defines somethimg that can be passed as a command line option.  Usually constructed via a static function so it's always called
    /// with a T that's either an enum or the type of the thing and Value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CommandLineOption<T> : CommandLineOption
    {
        public new T Value
        {
            get
            {
                try
                {
                    // The cast throws when the stored value is of another type, or is null for a
                    // value-type T. The assert names the likely cause before the exception is
                    // rethrown.
                    return (T)base.Value;
                }
                catch
                {
                    DebuggingNoTranslate.AlwaysAssert(base.Value != null, "Cannot get value for {0}.  Probably because it was not include in the list of Options", OptionName);
                    throw;
                }
            }

            set
            {
                base.Value = value;
            }
        }

        /// <summary>
        /// Handles auto convert to V so can say <CommandLineOption<String>>x = "Blah", or if (x == "Blah")
        /// </summary>
        /// <param name="obj"></param>
        public static implicit operator T(CommandLineOption<T> obj)
        {
            // Throws NullReferenceException when obj is null.
            return obj.Value;
        }

        /// <summary>
        /// defaultValue is only recorded in DefaultValue. Value stays unset until something assigns
        /// it, so an early read gives null, or throws for a value-type T.
        /// </summary>
        internal CommandLineOption(string name, T defaultValue, string description, CommandOptionFlag flags = CommandOptionFlag.None, string optionName = null)            
        {
            this.Flags = flags;
            // An explicit optionName replaces name as the lookup key.
            this.OptionName = optionName ?? name;
            this.OptionType = typeof(T);
            this.DefaultValue = defaultValue;
            this.Description = description;
            Specified = false;
        }

        /// <summary>
        /// Set the value of this option
        /// </summary>
        /// <param name="value"></param>
        public void Set(T value)
        {
            // Unlike assigning Value, Set also marks the option Specified.
            Value = value;
            Specified = true;
        }
    }

    /// <summary>
    /// A command line option that has no value.  Used for making labels in help displays.
    /// </summary>
    public class CommandLineOptionLabel : CommandLineOption
    {
        /// <summary>
        /// A label has no name and type void; it carries only help text.
        /// </summary>
        public CommandLineOptionLabel(string text)
        {
            OptionName = null;
            OptionType = typeof(void);
            Description = text;
        }
    }
}
