/*
 * Reads user details from the identity token held in a TokenState by decoding it as a JWT and
 * looking up claims by type. A lookup yields no value when the claim is missing or its value is
 * empty. The user id prefers one claim and falls back to another. The email comes from an
 * invitation claim if present, otherwise from a second token carried inside a claim.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Login;

public static class TokenStateExtensions
{
    private static JwtSecurityToken GetIdentityJwtClaims(this TokenState state)
    {
        return GetJwtTokenClaims(state.IdentityToken.Value);
    }

    private static JwtSecurityToken GetJwtTokenClaims(string token)
    {
        return new JwtSecurityTokenHandler().ReadJwtToken(token);
    }

    private static IMaybe<string> GetValueFromClaims(this TokenState state, string name)
    {
        return GetValueFromClaims(state.GetIdentityJwtClaims(), name);
    }

    private static IMaybe<string> GetValueFromClaims(JwtSecurityToken jwt, string name)
    {
        // Only the first claim of that type is used; an empty value counts as absent.
        return jwt.Claims
            .FirstOrNone(x => x.Type == name)
            .Match(x => x.Value.ToMaybeIfNotEmpty(), Actually.No<string>);
    }

    public static IMaybe<UserId> GetIdOfUser(this TokenState state)
    {
        // Only this method catches exceptions, so a token that cannot be decoded yields no id. The
        // name and email lookups let such exceptions propagate.
        try
        {
            var jwt = state.GetIdentityJwtClaims();
            // If this claim exists but is not a valid Guid, the code falls through to the second
            // claim instead of failing.
            if (GetValueFromClaims(jwt, "extension_FlowAccountId").TryGetValue(out var v2) && Guid.TryParse(v2, out var userID2))
            {
                return new UserId(userID2).ToSome();
            }
            return GetValueFromClaims(jwt, "flowaccountid").Bind(v =>
                Guid.TryParse(v, out var userID) ? new UserId(userID).ToSome() : Actually.No<UserId>()
            );
        }
        catch
        {
            return Actually.No<UserId>();
        }
    }

    public static IMaybe<string> GetNameOfUser(this TokenState state)
    {
        return state.GetValueFromClaims("name");
    }

    public static IMaybe<string> GetEmailOfUser(this TokenState state)
    {
        if (state.GetValueFromClaims("invitationEmail").TryGetValue(out var email))
        {
            return email.ToSome();
        }
        if (state.GetValueFromClaims("idp_access_token").TryGetValue(out var idpToken))
        {
            // The claim value is decoded as a JWT of its own, and its unique_name claim is
            // returned.
            return GetValueFromClaims(GetJwtTokenClaims(idpToken), "unique_name");
        }
        return Actually.No<string>();
    }
}
