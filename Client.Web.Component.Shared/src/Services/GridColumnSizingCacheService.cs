namespace Client.Web.Component.Shared.Services;

/// <summary>
/// The grid column sizing cache that the start registers as an app-wide singleton. Nothing reads
/// it yet, so it has no members.
/// </summary>
public class GridColumnSizingCacheService;
