using System.Security.Cryptography;
using System.Text;
using Client.Core.Login;

namespace Client.Core.Authentication;

/// <summary>
/// Encrypts a connector token for the server with RSA-OAEP-SHA256 under the contract's public key
/// (base64 of its SubjectPublicKeyInfo): the token's UTF-8 text encrypted, as base64.
/// </summary>
public class DefaultClientInteractiveEncryptionService : IInteractiveEncryptionService
{
    public Task<AccessToken> EncryptAsync(AccessToken token, string publicEncryptionKey)
    {
        using var key = RSA.Create();
        key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicEncryptionKey), out _);
        var encrypted = key.Encrypt(Encoding.UTF8.GetBytes(token.Value), RSAEncryptionPadding.OaepSHA256);
        return Task.FromResult(new AccessToken(Convert.ToBase64String(encrypted)));
    }
}
