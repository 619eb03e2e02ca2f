namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Names a property (qualified name, "_S_" for a space) and the computations a caller may set through the key.
    /// </summary>
    public class PropertySetKey
    {
        public string Name { get; }

        public AllowablePropertyComputation AllowableComputation { get; }

        protected PropertySetKey(string name, AllowablePropertyComputation allowableComputation)
        {
            Name = name;
            AllowableComputation = allowableComputation;
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A key whose value has type T.
    /// </summary>
    public class PropertySetKey<T> : PropertySetKey
    {
        private PropertySetKey(string name, AllowablePropertyComputation allowableComputation) : base(name, allowableComputation)
        {
        }

        /// <summary>
        /// Without an explicit value the key allows every computation; the definition then decides.
        /// </summary>
        public static PropertySetKey<T> Create(string name, AllowablePropertyComputation allowableComputation =
            AllowablePropertyComputation.Literal | AllowablePropertyComputation.Inherit | AllowablePropertyComputation.Variable | AllowablePropertyComputation.Formula)
        {
            return new PropertySetKey<T>(name, allowableComputation);
        }
    }
}
