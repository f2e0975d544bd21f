/*
 * Accepts a UnityWebRequest server certificate only when an X509Chain can be built for it from its
 * raw bytes.
 */
using System;
using System.Security.Cryptography;
using UnityEngine.Networking;
using System.Security.Cryptography.X509Certificates;

internal class AcceptAllCertificates : CertificateHandler
{
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        try
        {
            using (X509Chain chain = new X509Chain())
            {
                return chain.Build(new X509Certificate2(certificateData));
            }
        }
        catch (Exception)
        {
            // Certificate data that cannot be parsed, or a chain error, counts as a rejection.
            return false;
        }
    }
}
