namespace Lorsalia.VdiInterface
{
    /// <summary>
    /// A task that a VDI platform runs for a host group (creating or preparing machines); held by the group's status.
    /// </summary>
    public interface IVdiTask
    {
    }
}
