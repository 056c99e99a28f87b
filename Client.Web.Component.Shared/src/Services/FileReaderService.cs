/*
 * Implements the file reader contract by throwing NotSupportedException for every path.
 */
using ElbeRix.Flow.Client.Presenter.Shared;
using System.IO;

namespace Client.Web.Component.Shared.Services;

internal class FileReaderService : IFileReader
{
    public Stream ReadFile(string path) => throw new System.NotSupportedException();
}
