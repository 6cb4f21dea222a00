namespace Synotec.Common.ServiceModel.Domains
{
    /// <summary>
    /// An event of a screen's domain, found by its code; its data names carry its prefix.
    /// </summary>
    public class Domain_Event
    {
        public string Code { get; set; }

        public string Prefix { get; set; }
    }
}
