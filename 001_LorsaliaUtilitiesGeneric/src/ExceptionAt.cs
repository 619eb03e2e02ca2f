namespace Lorsalia.Utilities.Generic
{
    /// <summary>The point of a call at which an ExceptionGenerator may throw.</summary>
    public enum ExceptionAt
    {
    }
}
