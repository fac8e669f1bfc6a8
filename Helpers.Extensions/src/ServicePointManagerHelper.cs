/*
 * Provides a certificate validation callback in the shape of RemoteCertificateValidationCallback.
 * It accepts a server certificate only when the TLS handshake reported no policy errors.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Helpers.Extensions
{
    public static class ServicePointManagerHelper
    {
        /// <summary>
        /// A mismatched name, an unavailable certificate or a broken chain each sets a flag in
        /// sslPolicyErrors, and any flag causes rejection.
        /// </summary>
        public static bool ApproveAllServerCertificates(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            if (sender == null &&
                sslPolicyErrors != SslPolicyErrors.None)
            {
                string certificateString =
                    certificate != null
                        ? certificate.ToString(fVerbose: true)
                        : string.Empty;

                string chainString =
                    chain != null
                        ? chain.ToString()
                        : string.Empty;
            }

            // Only a certificate that passed every check is trusted.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
