// Stands in for the workflow server and the sign-in service: its keys, the tokens it signs and checks, codes and refresh tokens.
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Server;

/// <summary>
/// What a code or refresh token was given for.
/// </summary>
public sealed record Grant(User User, string ClientId, string? Nonce);

/// <summary>
/// Signs with an RSA key kept in a file (made at the first start), so the tokens it gave out are still taken
/// after a restart, as a server's are. Access tokens carry the audience <see cref="ApiAudience"/>, execution
/// tokens <see cref="ExecutionAudience"/>; codes are single use and checked against their PKCE challenge;
/// refresh tokens are opaque, replaced on each use and end with the process.
/// </summary>
public sealed class TokenService(string signingKeyFile)
{
    public const string ApiAudience = "flow-api";
    public const string ExecutionAudience = "flow-execution";
    public const string ConnectorAudience = "flow-connector";
    public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);
    public static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(30);

    private readonly RsaSecurityKey _signingKey = SigningKey(signingKeyFile);
    private readonly RSA _encryptionKey = RSA.Create(2048);
    private readonly JsonWebTokenHandler _handler = new();
    private readonly ConcurrentDictionary<string, (Grant Grant, string RedirectUri, string? Challenge, DateTimeOffset Expires)> _codes = new();
    private readonly ConcurrentDictionary<string, (Grant Grant, DateTimeOffset Expires)> _refreshTokens = new();

    public JsonWebKey PublicKey
    {
        get
        {
            var key = JsonWebKeyConverter.ConvertFromRSASecurityKey(new RsaSecurityKey(_signingKey.Rsa.ExportParameters(false)) { KeyId = _signingKey.KeyId });
            key.Use = "sig";
            key.Alg = SecurityAlgorithms.RsaSha256;
            return key;
        }
    }

    /// <summary>
    /// The key a client encrypts basic credentials with: RSA, as base64 of its SubjectPublicKeyInfo; the
    /// client sends base64 of the RSA-OAEP-SHA256 encryption.
    /// </summary>
    public string PublicEncryptionKey => Convert.ToBase64String(_encryptionKey.ExportSubjectPublicKeyInfo());

    public string Decrypt(string encrypted) =>
        Encoding.UTF8.GetString(_encryptionKey.Decrypt(Convert.FromBase64String(encrypted), RSAEncryptionPadding.OaepSHA256));

    public string Sign(string issuer, string audience, TimeSpan lifetime, IDictionary<string, object> claims) => _handler.CreateToken(new SecurityTokenDescriptor
    {
        Issuer = issuer,
        Audience = audience,
        Expires = DateTime.UtcNow.Add(lifetime),
        Claims = claims,
        SigningCredentials = new SigningCredentials(_signingKey, SecurityAlgorithms.RsaSha256),
    });

    /// <summary>
    /// The token's claims when it is signed here, unexpired and for the audience; else null.
    /// </summary>
    public async Task<ClaimsIdentity?> Validate(string token, string audience)
    {
        var result = await _handler.ValidateTokenAsync(token, new TokenValidationParameters
        {
            IssuerSigningKey = _signingKey,
            ValidAudience = audience,
            ValidateIssuer = false,
            ClockSkew = TimeSpan.FromSeconds(30),
        });
        return result.IsValid ? result.ClaimsIdentity : null;
    }

    public string IssueCode(Grant grant, string redirectUri, string? challenge)
    {
        var code = RandomToken();
        _codes[code] = (grant, redirectUri, challenge, DateTimeOffset.UtcNow.AddMinutes(5));
        return code;
    }

    /// <summary>
    /// The grant of a code given for this redirect address whose challenge is the SHA-256 of the verifier
    /// (when it was given one); the code is used up either way.
    /// </summary>
    public Grant? RedeemCode(string? code, string? verifier, string? redirectUri)
    {
        if (code is null || !_codes.TryRemove(code, out var entry) || entry.Expires < DateTimeOffset.UtcNow || entry.RedirectUri != redirectUri)
            return null;
        if (entry.Challenge is not null
            && (verifier is null || Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) != entry.Challenge))
            return null;
        return entry.Grant;
    }

    public string IssueRefreshToken(Grant grant)
    {
        var token = RandomToken();
        _refreshTokens[token] = (grant, DateTimeOffset.UtcNow.Add(RefreshTokenLifetime));
        return token;
    }

    public Grant? Refresh(string? refreshToken) =>
        refreshToken is not null && _refreshTokens.TryRemove(refreshToken, out var entry) && entry.Expires > DateTimeOffset.UtcNow ? entry.Grant : null;

    /// <summary>
    /// The key in the file; a start that finds none makes one and writes it there (unless another start wrote
    /// one meanwhile, which it then takes). Its id is the hash of its public part.
    /// </summary>
    private static RsaSecurityKey SigningKey(string file)
    {
        if (!File.Exists(file))
        {
            using var made = RSA.Create(2048);
            var written = $"{file}.{Guid.NewGuid():N}";
            File.WriteAllText(written, made.ExportRSAPrivateKeyPem());
            try { File.Move(written, file); }
            catch (IOException) { File.Delete(written); }
        }
        var key = RSA.Create();
        key.ImportFromPem(File.ReadAllText(file));
        return new RsaSecurityKey(key) { KeyId = Base64UrlEncoder.Encode(SHA256.HashData(key.ExportSubjectPublicKeyInfo()))[..16] };
    }

    private static string RandomToken() => Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
}
