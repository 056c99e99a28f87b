namespace Client.Glossary;

/// <summary>
/// Points at one version of an app.
/// </summary>
public readonly record struct AppVersionReference(AppId AppId, AppVersion AppVersion);
