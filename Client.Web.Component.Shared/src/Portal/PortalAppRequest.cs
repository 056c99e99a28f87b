/*
 * Immutable record grouping an app's identifiers, architecture type, input dictionary and start
 * parameters into one value.
 */
using System.Collections.Generic;
using Client.Glossary;

namespace Client.Web.Component.Shared.Portal;

public record PortalAppRequest(
    ApplicationPackageId AppPackageId,
    AppId AppId,
    AppArchitectureType AppArchitectureType,
    IDictionary<string, object> Input,
    PortalStartParameters StartParameters);
