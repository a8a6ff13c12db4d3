namespace GaldeVik.RenteDexResponses
{
    /// <summary>
    ///     The reply of the site's host-name look-up.
    /// </summary>
    public class HostNameResponse
    {
        public string CanonicalHostName { get; set; }
    }
}
