namespace ElbeRix.Flow.Client.Presenter.Shared;

public interface IFileReader
{
    Stream ReadFile(string path);
}
