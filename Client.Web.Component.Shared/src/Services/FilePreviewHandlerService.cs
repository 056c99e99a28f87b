/*
 * Hands a stream to the browser as a file download named from the given name and extension. It
 * imports the download script module on first use and reuses it on later calls.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;
using System.IO;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Services;

internal class FilePreviewHandlerService : IFilePreviewHandler
{
    private readonly IJSRuntime _js;
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    public FilePreviewHandlerService(IJSRuntime js)
    {
        _js = js;
    }

    public async Task PreviewFile(Stream stream, string name, string extension)
    {
        if (_module.IsNone())
        {
            _module = await _js.ImportModule("./_content/Client.Web.Component.Shared/FileDownload.js");
        }

        using DotNetStreamReference streamRef = new(stream: stream, leaveOpen: false);
        // When the import yields no module, nothing is invoked, yet disposing the stream reference
        // still closes the stream because leaveOpen is false.
        if (_module.TryGetValue(out var module))
        {
            await module.InvokeVoidAsync(
                "downloadFileFromStream",
                args: [$"{name}{extension}", streamRef]);
        }
    }
}
