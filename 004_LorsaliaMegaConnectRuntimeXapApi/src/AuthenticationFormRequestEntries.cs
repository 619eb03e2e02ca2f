namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Index of an entry in the values a login form posts (EndUserSessionInitiationRequest.Values).
    /// </summary>
    public enum AuthenticationFormRequestEntries
    {
        UserNameHtml = 0,
        UserNamePopup = 1,
    }
}
