/*
 * Pins server certificates: a certificate is accepted only when its public key, as a lowercased
 * hex string, is in a fixed set filled by the constructor. An unknown key fires a Firebase event
 * carrying a shortened copy of the key, and an exception is logged; both outcomes reject the
 * certificate.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography.X509Certificates;

internal class AcceptAllCertificatesSignedWithASpecificPublicKey : CertificateHandler
{
    #region Fields
    /// <summary>
    /// Lowercase hex public key strings, set once in the constructor and only read afterwards.
    /// </summary>
    private readonly HashSet<string> serverPublicKeys;
    #endregion

    #region Class Overrides

    protected override bool ValidateCertificate(byte[] certificateData)
    {
        try
        {
            X509Certificate2 cert = new X509Certificate2(certificateData);
            string key = cert.GetPublicKeyString();
            // A null key string rejects without logging or firing an event.
            if (key == null)
            {
                return false;
            }

            // Lowercasing lets the key match the lowercase stored entries whatever case the hex
            // string uses.
            if (serverPublicKeys.Contains(key.ToLower()))
            {
                return true; // Return true if key is accepted
            }
            else
            {
                // The key goes through Util.MinifyStringByLength with 50 before being sent as the
                // event's public_key value.
                Library.FirebaseEvents.FireFirebaseEvent("cert_invalid", false,"public_key", Util.MinifyStringByLength(key, 50));
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception in ValidateCertificate : " + ex.Message);
        }

        // Unrecognized public key, or exception
        return false;
    }

    #endregion


    #region Constructors

    /// <summary>
    /// Any accepted key must be added here in lowercase hex, because lookups lowercase the
    /// certificate's key.
    /// </summary>
    public AcceptAllCertificatesSignedWithASpecificPublicKey()
    {
        var keys = new HashSet<string>();
        keys.Add("0457ff98eae9d0a10f5089d4bf5a4f527c7eef265b617fb2af7b8733516c67c163bebfb5821b6b671b906b7d29c255142ee32f98b520dd005954a7c5b27b1df817");
        keys.Add("3082010a0282010100baafd12c6771db72c88fe27814ac296a39287d21ee20a01bd48899b2719a8233a093212b58c35ac1567e52e7c450611415082966ca184cb6add93cdaf9ee62b438f7f481511b9bb1472dce4e182e77bd55f41731a7e03d587e53977a021181560ed0d557c6bca227ae13ca0bb47fb02836ca0ffb91789579e9f5ff629e33c5f4b388fe75dd5c83cda3caa40b2063cdf17c4157244e68191a2149136d0373330fdc04a4368e64f4cfc3ea9f9921983e2b34b9de14f51b762d22c336c7da63db78a39e9b535cf2a03dd901e2b4c44bf07e1024a4315dc3344204cdd5f88373d633b6cdb1d51f07bf1c98b00043fe1fefd9b2ba3a33b1b76efc5612ef8ff8b3b0070203010001");
        keys.Add("04ef26fa661cc0e2c6df13e62499f5c7bbc0ad2d82e2c9f4fd72090f1f84474c5dfcc9f34d931fd73a15578a5be664a89d8da584febd036d2029741677acb7a84c");

        serverPublicKeys = keys;
    }
    #endregion
}
