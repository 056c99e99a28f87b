namespace Client.Glossary;

/// <summary>
/// Points at one version of an app and the application package it is in.
/// </summary>
public readonly record struct AppVersionPackageReference(AppId AppId, AppVersion AppVersion, ApplicationPackageId PackageId);
