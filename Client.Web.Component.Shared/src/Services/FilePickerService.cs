/*
 * Implements the file picker contract with every selection method throwing NotSupportedException,
 * so callers cannot open a native file or image chooser through it.
 */
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Services;

internal class FilePickerService : IFilePicker
{
    public Task<IMaybe<FileInputData>> SelectFile(IEnumerable<string> allowedSuffixes) => throw new NotSupportedException();

    public Task<IMaybe<List<FileInputData>>> SelectFiles(IEnumerable<string> allowedSuffixes) => throw new NotSupportedException();

    public Task<IMaybe<FileInputData>> SelectImage() => throw new NotSupportedException();
}
