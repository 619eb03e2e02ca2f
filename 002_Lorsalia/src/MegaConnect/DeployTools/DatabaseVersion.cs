namespace Lorsalia.MegaConnect.DeployTools
{
    /// <summary>
    /// The product release whose schema a database holds (see DatabaseUpgradeUtilities.GetDbVersionInfo).
    /// </summary>
    public enum DatabaseVersion
    {
        VersionUnknown,
        Version710,
        Version720,
        Version730,
        Version750,
        Version760,
        Version800,
        Version810,
        Version820,
        Version840,
        Version850,
        Version900,
        Version910,
        Version920,
        Version1000,
        Version1100,
    }
}
