/*
 * Checks ECDSA signatures with SHA-256 against PEM public keys picked by installation and key id.
 * Unknown installations or key ids, invalid base64 and cryptographic errors all give false instead
 * of throwing. The work runs synchronously and is returned as an already completed ValueTask.
 */
using System.Collections.Frozen;
using System.Security.Cryptography;

namespace Client.Core.Network.Edge;

public class EcdsaEdgeSignatureVerifier : IEdgeSignatureVerifier
{
    private readonly IReadOnlyDictionary<Installation, IReadOnlyDictionary<string, string>> _publicKeyPemsByInstallation;

    /// <summary>
    /// Accepts any key table; Create binds the built-in EdgePublicKeys table.
    /// </summary>
    internal EcdsaEdgeSignatureVerifier(
        IReadOnlyDictionary<Installation, IReadOnlyDictionary<string, string>> publicKeyPemsByInstallation)
    {
        _publicKeyPemsByInstallation = publicKeyPemsByInstallation;
    }

    public static IEdgeSignatureVerifier Create() => new EcdsaEdgeSignatureVerifier(EdgePublicKeys.ByInstallation);

    public ValueTask<bool> CheckSignature(byte[] signedData, string signatureBase64, Installation installation, string keyId)
        => ValueTask.FromResult(Verify(signedData, signatureBase64, installation, keyId));

    private bool Verify(byte[] signedData, string signatureBase64, Installation installation, string keyId)
    {
        // Both lookups must hit, so a key id that is valid for another installation still fails.
        if (!_publicKeyPemsByInstallation.TryGetValue(installation, out var pems) ||
            !pems.TryGetValue(keyId, out var pem))
        {
            return false;
        }

        byte[] signature;
        try
        {
            signature = Convert.FromBase64String(signatureBase64);
        }
        catch (FormatException)
        {
            return false;
        }

        return VerifyWithPem(pem, signedData, signature);
    }

    private static bool VerifyWithPem(string pem, byte[] signedData, byte[] signature)
    {
        try
        {
            using var ecdsa = ECDsa.Create();
            ecdsa.ImportFromPem(pem.AsSpan());
            // This overload expects the fixed-length IEEE P1363 signature format (r followed by
            // s), so a DER-encoded signature verifies as false.
            return ecdsa.VerifyData(signedData, signature, HashAlgorithmName.SHA256);
        }
        catch (CryptographicException)
        {
            return false;
        }
    }
}
