/*
 * Value describing one environment inside an organization; the edge URL and display order are
 * optional.
 */
using Client.Glossary;

namespace Client.Core;

public record struct CustomerEnvironment(
    OrganizationId Organization,
    string OrganizationName,
    EnvironmentId Environment,
    string EnvironmentName,
    string EnvironmentType,
    EdgeUrl? EdgeUrl = null,
    int Order = 0);
