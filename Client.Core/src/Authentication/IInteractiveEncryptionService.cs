using Client.Core.Login;

namespace Client.Core.Authentication;

/// <summary>
/// Encrypts a connector token with the public key its authentication contract carries.
/// </summary>
public interface IInteractiveEncryptionService
{
    Task<AccessToken> EncryptAsync(AccessToken token, string publicEncryptionKey);
}
