/*
 * Signs a small JSON body with a new P-256 key and gives the verifier that key's public PEM under
 * one key name for the Live installation only. It then expects the verifier to accept the
 * untouched body, to reject a body changed by one bit, and to reject the same key name asked for
 * under QA.
 */
using System.Security.Cryptography;
using System.Text;
using Client.Core.Network.Edge;

namespace Client.Core.Tests;

public sealed class EdgeSignatureTests
{
    [Fact]
    public async Task Signature_is_checked_against_the_key_of_the_installation()
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var verifier = new EcdsaEdgeSignatureVerifier(new Dictionary<Installation, IReadOnlyDictionary<string, string>>
        {
            [Installation.Live] = new Dictionary<string, string> { ["environmentEdgeSignatureKey1"] = key.ExportSubjectPublicKeyInfoPem() },
        });
        var body = Encoding.UTF8.GetBytes("{\"environmentKind\":\"Edge\"}");
        var signature = Convert.ToBase64String(key.SignData(body, HashAlgorithmName.SHA256));

        Assert.True(await verifier.CheckSignature(body, signature, Installation.Live, "environmentEdgeSignatureKey1"));
        // XOR with 1 turns the leading '{' (0x7B) into 'z' (0x7A), so the signed bytes no longer
        // match the signature.
        body[0] ^= 1;
        Assert.False(await verifier.CheckSignature(body, signature, Installation.Live, "environmentEdgeSignatureKey1"));
        // Only Live was given a key here, so naming QA must fail even though the body and
        // signature are the ones just checked.
        Assert.False(await verifier.CheckSignature(body, signature, Installation.QA, "environmentEdgeSignatureKey1"));
    }
}
