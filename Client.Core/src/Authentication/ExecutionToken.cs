using System;

namespace Client.Core.Authentication;

/// <summary>
/// Opaque JSON Web Token used to authorize an Integrated Development Environment application to its runtime services.
/// </summary>
internal readonly record struct ExecutionToken(string Value);
