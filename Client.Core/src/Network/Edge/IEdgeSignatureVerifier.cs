/*
 * Checks asynchronously whether data matches a base64 signature for a given installation and key
 * id.
 */
namespace Client.Core.Network.Edge;

public interface IEdgeSignatureVerifier
{
    ValueTask<bool> CheckSignature(byte[] signedData, string signatureBase64, Installation installation, string keyId);
}
