namespace ElbeRix.Flow.Client.Presenter.Org;

/// <summary>
/// The organisations a user can choose from.
/// </summary>
public record OrganizationCollection(IReadOnlyList<Organization> Organizations, bool IsSearchable);

/// <summary>
/// Where the organisation's logo is read from, if it has one.
/// </summary>
public record OrganizationLogoSource(string Path)
{
    public static readonly OrganizationLogoSource None = new(string.Empty);

    private readonly Func<bool> _isLoading = () => false;
    private readonly Func<ValueTask<bool>> _isAvailable = () => ValueTask.FromResult(false);
    private readonly Func<ValueTask<Stream>> _open = () => ValueTask.FromResult(Stream.Null);

    /// <summary>
    /// A logo kept under Path in a store: whether it is being downloaded, whether the store has it,
    /// and its content (the caller disposes the stream).
    /// </summary>
    public OrganizationLogoSource(string path, Func<bool> isLoading, Func<ValueTask<bool>> isAvailable, Func<ValueTask<Stream>> open) : this(path)
    {
        _isLoading = isLoading;
        _isAvailable = isAvailable;
        _open = open;
    }

    public bool IsLoading => _isLoading();

    public ValueTask<bool> IsAvailable() => _isAvailable();

    public ValueTask<Stream> Open() => _open();
}
