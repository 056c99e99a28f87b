using System.Security.Cryptography;
using System.Text;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib;

namespace Client.Core;

public static class OpenIDConnectParametersExtensions
{
    /// <summary>
    /// Scripts carry no configuration id, so one is derived from the authority, client and scope:
    /// the same parameters always find the same stored sign-in.
    /// </summary>
    public static AuthenticationConfigurationId ToAuthConfigId(this OpenIDConnectParameters parameters) =>
        new(new Guid(MD5.HashData(Encoding.UTF8.GetBytes($"{parameters.Authority}\n{parameters.ClientId}\n{parameters.Scope}"))));
}
