using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Marks a class or enum whose JSON form is also read and written by the C++/Qt agent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false)]
    public class CppJsonQtAttribute : Attribute
    {
    }
}
