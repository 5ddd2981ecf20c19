namespace MideRel.DownloadableContent.Interfaces
{
    /// <summary>
    /// Turns a server address, bundle name and version into the bundle's download address.
    /// </summary>
    public interface IDlcUrlBuilder
    {
        string BuildUrl(string serverUrl, string bundleName, int bundleVersion);
    }
}
