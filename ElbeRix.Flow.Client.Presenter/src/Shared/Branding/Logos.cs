namespace ElbeRix.Flow.Client.Presenter.Shared.Branding;

/// <summary>
/// Reads the stored logo of an organisation.
/// </summary>
public interface ILogoReader;

/// <summary>
/// Downloads the logo of an organisation.
/// </summary>
public interface ILogoDownloader;
