using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// How a property may be computed. The first five names are the tokens of a definition's computationMethods
    /// attribute. The other names mark the kinds of setting that keys are made for; each is its own bit and also
    /// allows Literal, since such keys are set with literal values.
    /// </summary>
    [Flags]
    public enum AllowablePropertyComputation
    {
        None = 0,
        Literal = 0x1,
        Inherit = 0x2,
        Variable = 0x4,
        Formula = 0x8,

        Normal = 0x10 | Literal,
        Constant = 0x20 | Literal,
        ConstantOrDerived = 0x40 | Literal,
        Static = 0x80 | Literal,
        Min = 0x100 | Literal,
        Naive = 0x200 | Literal,
        Constraint = 0x400 | Literal,
        FromPolicy = 0x800 | Literal,
        FromRemoteHostPropertySetBindsAsRoot = 0x1000 | Literal,
        FromLocalContainerPropertySetBindsAsRoot = 0x2000 | Literal,
        FromPcsAndAbove = 0x4000 | Literal,
        FromContainerAndBelow = 0x8000 | Literal,
        ClientSide = 0x10000 | Literal,
        ServerSide = 0x20000 | Literal,
        OverrideOnly = 0x40000 | Literal,
        Dynamic = 0x80000 | Literal,
        DynamicMethodNotifications = 0x100000 | Literal,
        CommandLine = 0x200000 | Literal,
        LocalHostDnsName = 0x400000 | Literal,
        AssignedAspect = 0x800000 | Literal,
    }

    public static class AllowablePropertyComputationExtensions
    {
        private const AllowablePropertyComputation Computations =
            AllowablePropertyComputation.Literal | AllowablePropertyComputation.Inherit | AllowablePropertyComputation.Variable | AllowablePropertyComputation.Formula;

        /// <summary>
        /// Keeps the other marks and allows only Literal.
        /// </summary>
        public static AllowablePropertyComputation LiteralOnly(this AllowablePropertyComputation allowable) =>
            (allowable & ~Computations) | AllowablePropertyComputation.Literal;

        /// <summary>
        /// Keeps the other marks and allows only Literal and Variable.
        /// </summary>
        public static AllowablePropertyComputation LiteralVariable(this AllowablePropertyComputation allowable) =>
            (allowable & ~Computations) | AllowablePropertyComputation.Literal | AllowablePropertyComputation.Variable;
    }
}
