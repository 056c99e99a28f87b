/*
 * Keeps the step controls of one file-gallery item and rebuilds them whenever its files or its
 * collapsed categories change. FileGallery itself is not a presenter. Its nested presenters share
 * the gallery instance: a file presenter finds its file by index into the variable's sequence, the
 * category presenter edits the collapsed set, and the button adds files. Every change passes
 * through Change, which writes the whole sequence to the input item, then through Show, which
 * rebuilds the list and asks the step to replace the old controls. Because each build makes new
 * presenters, their indexes always match the sequence they were built from.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Button;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Category;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Header;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The devices and views a file gallery uses.
/// </summary>
public sealed record FileGalleryServices(ICameraService Camera, IFileProviderService Files, IFilePreviewHandler Preview, IFileResizer Resizer,
    AnnotationSupports AnnotationSupports, Action<Guid, IFileGalleryFileQuerist, IFileGalleryFileMutator, FileExtensionType> AnnotationShowAction,
    IErrorDispatcher ErrorDispatcher, IFileGalleryStrings Strings, IUserStepStrings UserStepStrings);

/// <summary>
/// A file gallery: the variable is the sequence of its files, each a record <c>{name, extension,
/// file}</c> whose file is a binary kept by the execution's treasurer. It shows as its header, a
/// collapsible category of pictures and one of other files (each file with its viewer, removal and,
/// for a picture, annotation) and the button that adds files (pictures resized as the user
/// decides). Each change shows the gallery's controls afresh in the step; a required gallery refuses
/// to move on without a file.
/// </summary>
public sealed class FileGallery
{
    private readonly ControlContext _context;
    private readonly FileGalleryServices _services;
    /// <summary>
    /// Lives on the gallery rather than on a presenter, so a collapsed category stays collapsed
    /// across rebuilds; it starts empty, so both categories first show expanded.
    /// </summary>
    private readonly HashSet<FileGalleryFileType> _collapsed = [];

    public FileGallery(ControlContext context, FileGalleryServices services)
    {
        _context = context;
        _services = services;
        // Built in the constructor because the factory reads Shown right after constructing the
        // gallery.
        Shown = Build();
    }

    public IReadOnlyList<IStepControl> Shown { get; private set; }

    /// <summary>
    /// Read from the item on every access, so after Change every caller sees the new sequence.
    /// </summary>
    private IReadOnlyList<Value> Files => _context.Item.Value.Items();

    private IReadOnlyList<IStepControl> Build()
    {
        var controls = new List<IStepControl> { new FileGalleryHeaderPresenter(_context) };
        // The index is the file's position in the whole sequence, not within its category. If the
        // first and third files are images, those image presenters get indexes 0 and 2.
        var files = Files.Select((file, index) => (file, index, type: _services.Files.GetFileType(Text(file, "extension")))).ToList();
        // The picture category is always built before the category of other files.
        foreach (var (type, title) in new[] { (FileGalleryFileType.Image, _services.Strings.Images), (FileGalleryFileType.File, _services.Strings.Files) })
        {
            var ofType = files.Where(file => file.type == type).ToList();
            // A category with no files gets no header at all.
            if (ofType.Count == 0)
                continue;
            controls.Add(new FileGalleryCategoryPresenter(_context, this, type, title, _collapsed.Contains(type)));
            // A collapsed category keeps its header, so it can be expanded again, but none of its
            // files.
            if (!_collapsed.Contains(type))
                controls.AddRange(ofType.Select(file => new FileGalleryFilePresenter(_context, this, file.index, type)));
        }
        // The button is always last, and it carries the gallery's Validate.
        controls.Add(new FileGalleryButtonPresenter(_context, this));
        return controls;
    }

    private async Task Change(IReadOnlyList<Value> files)
    {
        ((InputInteractionItem)_context.Item).Value = ValueFactory.Instance.Sequence(files);
        await Show();
    }

    private Task Show()
    {
        var shown = Shown;
        Shown = Build();
        // Passing the old list lets the step find which controls to take out.
        return _context.Step.Replace(shown, Shown);
    }

    private async Task Add(IEnumerable<FileInputData> added)
    {
        // A copy, so existing files keep their order and the added ones are appended after them.
        var files = Files.ToList();
        foreach (var file in added)
        {
            // An input without a direct stream is skipped, and Change still rebuilds the gallery.
            if (file.FileDirectStream.TryGetValue(out var open))
                files.Add(ValueFactory.Instance.Record(new Dictionary<string, Value>
                {
                    ["name"] = ValueFactory.Instance.Text(file.FileName),
                    ["extension"] = ValueFactory.Instance.Text(file.FileExtension),
                    ["file"] = await _context.Execution.SaveBinary(open),
                }));
        }
        await Change(files);
    }

    /// <summary>
    /// A missing or non-text member reads as whatever ValueTexts.Of gives for it.
    /// </summary>
    private static string Text(Value file, string member) => ValueTexts.Of(file.Field(member));

    private sealed class FileGalleryHeaderPresenter(ControlContext context) : ControlPresenter<IFileGalleryHeaderView>(context), IFileGalleryHeaderPresenter
    {
        public override T Select<T>(IControlMapper<T> mapper) => mapper.FileGalleryHeader(this);

        protected override void Initialize(IFileGalleryHeaderView view) => view.Initialize(Label);
    }

    private sealed class FileGalleryCategoryPresenter : ControlPresenter<IFileGalleryCategoryView>, IFileGalleryCategoryPresenter
    {
        private readonly string _title;
        private readonly bool _collapsed;

        public FileGalleryCategoryPresenter(ControlContext context, FileGallery gallery, FileGalleryFileType type, string title, bool collapsed) : base(context)
        {
            _title = title;
            _collapsed = collapsed;
            OnGroupClick = context.Actions.Create<bool>(collapse =>
            {
                // The set makes repeated collapses or expansions of the same type harmless.
                if (collapse)
                    gallery._collapsed.Add(type);
                else
                    gallery._collapsed.Remove(type);
                // The rebuild creates a new category presenter that carries the new collapsed
                // flag.
                return gallery.Show();
            });
        }

        public PresenterAction<bool> OnGroupClick { get; }

        public override T Select<T>(IControlMapper<T> mapper) => mapper.FileGalleryCategory(this);

        protected override void Initialize(IFileGalleryCategoryView view) => view.Initialize(_title, _collapsed);
    }

    private sealed class FileGalleryFilePresenter : ControlPresenter<IFileGalleryFileView>, IFileGalleryFilePresenter, IFileGalleryFileQuerist, IFileGalleryFileMutator
    {
        private readonly FileGallery _gallery;
        private readonly int _index;
        private readonly FileGalleryFileType _type;

        public FileGalleryFilePresenter(ControlContext context, FileGallery gallery, int index, FileGalleryFileType type) : base(context)
        {
            _gallery = gallery;
            _index = index;
            _type = type;
            var services = gallery._services;
            // Read once per presenter; this is enough because every change replaces the presenter.
            var extension = Text(gallery.Files[index], "extension");
            // Keeps every other file in order. Removing index 1 from [a, b, c] gives [a, c], and
            // the rebuild gives c's presenter index 1.
            OnRequestRemoveFile = context.Actions.Create(() => gallery.Change([.. gallery.Files.Where((_, other) => other != index)]));
            OnRequestEdit = context.Actions.Create(() =>
            {
                // .jpg and .jpeg, in any letter case, open as Jpg; every other extension opens as
                // Image.
                services.AnnotationShowAction(Guid.NewGuid(), this, this,
                    extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase) ? FileExtensionType.Jpg : FileExtensionType.Image);
                return Task.CompletedTask;
            });
            // The empty mask shows nothing, while failures still go to the error dispatcher; the
            // stream is disposed once the preview returns.
            OnRequestFileViewer = context.Actions.Create(View.LoadMask((_, _) => { }), services.ErrorDispatcher, async () =>
            {
                await using var stream = await OpenFile();
                await services.Preview.PreviewFile(stream, Text(gallery.Files[index], "name"), extension);
            });
        }

        public PresenterAction OnRequestRemoveFile { get; }

        public PresenterAction OnRequestEdit { get; }

        public PresenterAction OnRequestFileViewer { get; }

        public override T Select<T>(IControlMapper<T> mapper) => mapper.FileGalleryFile(this);

        /// <summary>
        /// Throws when the file member is not a binary kept by the treasurer.
        /// </summary>
        public Task<Stream> OpenFile() =>
            BinaryValues.Content(_gallery.Files[_index].Field("file")).TryGetValue(out var open) ? open() : throw new InvalidOperationException("The file has no content.");

        public async Task SaveFile(Func<Task<Stream>> content)
        {
            var files = _gallery.Files.ToList();
            // A record keeps its name and extension; any other entry starts from no fields, so its
            // new record holds only the file.
            var fields = files[_index].IsRecord(out var record) ? record.ToDictionary() : [];
            fields["file"] = await Context.Execution.SaveBinary(content);
            files[_index] = ValueFactory.Instance.Record(fields);
            // The rebuild replaces this presenter, so it is stale once Change returns.
            await _gallery.Change(files);
        }

        /// <summary>
        /// Annotation is offered only for pictures, and only when the pen flag is among the
        /// annotation supports.
        /// </summary>
        protected override void Initialize(IFileGalleryFileView view) => view.Initialize(Text(_gallery.Files[_index], "name"), _type, deletable: true, isDownloading: false,
            isAnnotationEditable: _type == FileGalleryFileType.Image && _gallery._services.AnnotationSupports.HasFlag(AnnotationSupports.PEN));
    }

    private sealed class FileGalleryButtonPresenter : ControlPresenter<IFileGalleryButtonView>, IFileGalleryButtonPresenter
    {
        private readonly FileGallery _gallery;
        /// <summary>
        /// Holds the added files between OnAddFiles and the size decision that the view reports
        /// through the resize action.
        /// </summary>
        private IReadOnlyList<FileInputData> _toResize = [];

        public FileGalleryButtonPresenter(ControlContext context, FileGallery gallery) : base(context)
        {
            _gallery = gallery;
            var services = gallery._services;
            var mask = View.LoadMask((view, busy) => view.UpdateProcess(busy));
            // Started by the view with the chosen size mode; it passes every pending file to
            // ResizeFile, whether resizable or not, then adds them all together.
            var resized = context.Actions.Create<FileSizeMode>(mask, services.ErrorDispatcher, async mode =>
            {
                var files = new List<FileInputData>();
                foreach (var file in _toResize)
                    files.Add(await services.Resizer.ResizeFile(file, mode));
                await gallery.Add(files);
            });
            OnAddFiles = context.Actions.Create<IEnumerable<FileInputData>>(mask, services.ErrorDispatcher, async added =>
            {
                // Copied once, so the added sequence is enumerated a single time and stays
                // available for the resize step.
                _toResize = [.. added];
                // If any file is resizable, adding waits for the user's size decision; otherwise
                // the files are added as they came, without resizing.
                if (_toResize.Any(services.Resizer.IsResizable))
                    await View.Show(view => view.PromptSizeDecision(resized.Start));
                else
                    await gallery.Add(_toResize);
            });
        }

        public PresenterAction<IEnumerable<FileInputData>> OnAddFiles { get; }

        public override T Select<T>(IControlMapper<T> mapper) => mapper.FileGalleryButton(this);

        /// <summary>
        /// Validating on the single button refuses a required, empty gallery once, rather than once
        /// per file.
        /// </summary>
        public override Task<bool> Validate() => Given(_gallery.Files.Count == 0, _gallery._services.UserStepStrings);

        protected override void Initialize(IFileGalleryButtonView view) => view.Initialize(_gallery._services.Strings, _gallery._services.Camera.IsCameraAvailable(),
            hasFiles: _gallery.Files.Count > 0, busy: false, allowAddMany: true, [.. Context.Item.Options.Select(ValueTexts.Of)]);
    }
}
