using System;
using MideRel.DownloadableContent.Data;

namespace MideRel.DownloadableContent.Interfaces
{
    /// <summary>
    /// Downloads (or reads from the local cache) bundles and hands them out as typed packages.
    /// </summary>
    public interface IDlcManager
    {
        /// <summary>
        /// Starts the load and returns its request id; the callback always gets a package, with
        /// IsDownloadedSuccessfully false and Error set on failure.
        /// </summary>
        int GetBundlePackage<T>(BundleDownloadParams downloadParams, Action<T> callback, bool isPrioritized = false) where T : AbstractBundlePackage;

        bool IsBundleCached(BundleDownloadParams downloadParams);

        /// <summary>
        /// 0 to 1; an unknown id reads 0.
        /// </summary>
        float GetProgressByRequestId(int requestId);
    }
}
