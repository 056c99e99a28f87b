/*
 * Identifies one user's installation within an organization environment. ToString joins all four
 * parts with hyphens, and ToShortString passes the organization, environment and user values
 * through ToShortGuid.
 */
using ElbeRix.Framework.Util;

namespace Client.Core;

public readonly record struct UniqueEnvironmentKey(
    Glossary.OrganizationId Organization, 
    Glossary.EnvironmentId Environment, 
    Installation Installation, 
    Guid User)
{
    public override string ToString() => $"{Organization}-{Environment}-{Installation}-{User}";

    public string ToShortString() => $"{Organization.Value.ToShortGuid()}-{Environment.Value.ToShortGuid()}-{Installation}-{User.ToShortGuid()}";
}
