// Stand-in for the back-office host's WCF configuration helper (Brarovo.Framework.WcfCommon.WcfConfigHelper).
using System;

namespace Brarovo.Framework.WcfCommon
{
    public static class WcfConfigHelper
    {
        /// <summary>
        /// The configured address with the scheme, host and port of the overriding address: "/a/b/c" with
        /// "https://domain:123" gives "https://domain:123/a/b/c". An empty override keeps the configured address;
        /// without a configured path the override is taken as it is.
        /// </summary>
        public static Uri GetPartiallyOverridedUri(Uri configuredUri, string overridingAddress)
        {
            if (string.IsNullOrWhiteSpace(overridingAddress))
                return configuredUri;
            var address = overridingAddress.Trim();
            var overriding = new Uri(address.Contains("://") ? address : "http://" + address);
            var path = configuredUri == null ? null : configuredUri.IsAbsoluteUri ? configuredUri.PathAndQuery : configuredUri.OriginalString;
            if (string.IsNullOrEmpty(path) || path == "/")
                return overriding;
            return new Uri(overriding.GetLeftPart(UriPartial.Authority) + "/" + path.TrimStart('/'));
        }
    }
}
