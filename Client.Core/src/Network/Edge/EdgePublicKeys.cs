/*
 * Holds the built-in PEM public keys that signed edge responses are checked against, grouped by
 * installation. ByInstallation maps each of four installations to its own three keys, indexed by
 * the same three key-id strings. EcdsaEdgeSignatureVerifier.Create reads this table, and a
 * signature passes only when both the installation and the key id from the response header match
 * an entry. A key id used alone therefore never selects a key, because each installation has its
 * own PEM under that name.
 */
using System.Collections.Frozen;

namespace Client.Core.Network.Edge;

public static class EdgePublicKeys
{
    /// <summary>
    /// Key-id strings compared with the value of the signature key-id response header; they repeat
    /// across installations, so lookups depend on the installation too.
    /// </summary>
    private const string EdgeSignatureKey1 = "environmentEdgeSignatureKey1";
    private const string EdgeSignatureKey2 = "environmentEdgeSignatureKey2";
    private const string EdgeSignatureKey3 = "environmentEdgeSignatureKey3";
    
    /// <summary>
    /// Raw string literals keep the BEGIN and END lines and line breaks that ImportFromPem needs,
    /// and drop the indentation up to the closing quotes.
    /// </summary>
    public const string Trunk1 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAER/8XxOdVqUJIJkUlutb05Hb5qYPC
        JPf1uS1hAICqozl9lDoq/IgSbvsOxv8BQ8evktRJN6LNgDqKYh6/WbNueA==
        -----END PUBLIC KEY-----
        """;
    
    public const string Trunk2 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEoz3kFeTkLKjOMJ6Q9qFYRfdbYFlS
        8zvsSFt1zTZacYVcFwBPsCADYbJ1uzhygogg4FNjBQjiCn2+BloiMYdzew==
        -----END PUBLIC KEY-----
        """;
    
    public const string Trunk3 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEq9qjR4FeZMPLXanxgdb1WB75GZZV
        vKLAk/s3tMAl31NhTlzX9NRfv07jquVK0KBw4vofvjMVrmzNFlKYQ5NX4Q==
        -----END PUBLIC KEY-----
        """;
    
    /// <summary>
    /// QA keys, reachable only when the response is checked for Installation.QA.
    /// </summary>
    public const string QA1 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEQj9rE8ciHMMxQ5eavj7k9fa/ewlw
        TlDa+aAkudBnT/qcdM88bCagsoBZUbpwIFGybox6/f7hliD4CSPBtyBeVg==
        -----END PUBLIC KEY-----
        """;
    
    public const string QA2 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEp84I+P5dPp11XRYh1CDyEBHIxpDd
        LFwHUOHzR5aIOZNZ8NWKl5dKdiixykwW2A0JbswYHIbtwuhYg/BAhTt6LQ==
        -----END PUBLIC KEY-----
        """;
    
    public const string QA3 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEUnOvSKlW1gIgm8SNzHp/XmFhpBCm
        TLtKishPesrPx7uJhp1djm2VFln4/jYhNVWXkmsDylSLzAcOmUuu6rtG6Q==
        -----END PUBLIC KEY-----
        """;
    
    /// <summary>
    /// Live keys, reachable only when the response is checked for Installation.Live.
    /// </summary>
    public const string Live1 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEWC6taFelX4tPb5bnSQAYE3kLDXBZ
        ih63pq6tJfCUW22/V2vc+ALU2zdBfZ264AKGf8Mj9DliNM2p9PuiRZP+og==
        -----END PUBLIC KEY-----
        """;
    
    public const string Live2 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEbHLY/FQVQu7CDLh1ZXaJSfoHOeyE
        EY8Y3nkt5lMU3qleTvJS9IGycKBuhFm1MBcWj0//1n7NMe0DRE1UbTEqVQ==
        -----END PUBLIC KEY-----
        """;
    
    public const string Live3 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEQ7ESj24Hubv6sgynJjUtCoIZaBNo
        GhyNTc9k/ARGR6TLzyHV8BWfw8/pzvpUVZD5xTAdSAxl5U+B89MJxsxK+w==
        -----END PUBLIC KEY-----
        """;
    
    /// <summary>
    /// Stage keys, reachable only when the response is checked for Installation.Stage.
    /// </summary>
    public const string Stage1 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE2dj+sAxYOCiUhFfAgzpEqEv3Oy28
        lPszQ/r4aZMzaMpJTntrLp7n+co+xAuHiL+ksVxq+UUKEIXMTB8R5Rb+8Q==
        -----END PUBLIC KEY-----
        """;
    
    public const string Stage2 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE6aZKe0XrYC1t1IQsyRJunbexY7oO
        kWHFAQLhqSVbZX5eNnfV2HMSiBVW1kK9CzhDuv2oIGLWzLt4aumJLFhc8A==
        -----END PUBLIC KEY-----
        """;
    
    public const string Stage3 =
        """
        -----BEGIN PUBLIC KEY-----
        MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE1psY1Y+JgOYBPwLMxqBMABbp9TMm
        bsXMvut4KDkqg6HlBgJSXUHZxsVMcbAvrV7ZhH46JqvdqNECml6hHAmU8g==
        -----END PUBLIC KEY-----
        """;

    /// <summary>
    /// The outer key is the installation and the inner key is the key id. An installation missing
    /// from this table makes every verification fail. Adding or rotating a key means adding a PEM
    /// constant and an entry under the matching installation, using the key-id string the server
    /// sends.
    /// </summary>
    public static IReadOnlyDictionary<Installation, IReadOnlyDictionary<string, string>> ByInstallation { get; } =
        new Dictionary<Installation, IReadOnlyDictionary<string, string>>
        {
            [Installation.Trunk] = new Dictionary<string, string>
            {
                [EdgeSignatureKey1] = Trunk1,
                [EdgeSignatureKey2] = Trunk2,
                [EdgeSignatureKey3] = Trunk3,
            },
            [Installation.QA] = new Dictionary<string, string>
            {
                [EdgeSignatureKey1] = QA1,
                [EdgeSignatureKey2] = QA2,
                [EdgeSignatureKey3] = QA3,
            },
            [Installation.Live] = new Dictionary<string, string>
            {
                [EdgeSignatureKey1] = Live1,
                [EdgeSignatureKey2] = Live2,
                [EdgeSignatureKey3] = Live3,
            },
            [Installation.Stage] = new Dictionary<string, string>
            {
                [EdgeSignatureKey1] = Stage1,
                [EdgeSignatureKey2] = Stage2,
                [EdgeSignatureKey3] = Stage3,
            },
        };
}
