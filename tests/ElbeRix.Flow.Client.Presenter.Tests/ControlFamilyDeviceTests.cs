/*
 * Drives the inspection app through its device-bound controls: signature, camera with annotation,
 * file gallery, and a sub-task errand list that opens a sub-workflow. It then pauses, reopens and
 * checks that every captured value survives. Each full-screen editor is taken from screen.Opened
 * by index, so the order in which they open matters. Content and Read convert between plain
 * strings and the stream-opening delegates the controls hold.
 */
using System.Text;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using Client.ViewModels.Controls;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class ControlFamilyDeviceTests
{
    public ControlFamilyDeviceTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task ASignatureAPictureItsAnnotationAFileAndAnErrandRunAsASubWorkflowAreKeptThroughTheEngineAndTheSavedState()
    {
        var (_, screen) = await ExecutionTests.Open(ExecutionTests.Inspection);
        screen.Control<TextInputViewModel>().Value = "Ann";
        await screen.Next();

        screen.Control<SignatureViewModel>().Open();
        // Waits until the screen records the opened full-screen presenter, then wraps it in its
        // view model by hand.
        await screen.Until(() => screen.Opened.Count == 1);
        var signing = new SignatureFullscreenViewModel((ISignatureFullscreenPresenter)screen.Opened[0]);
        var signed = false;
        // The close handler is attached before Save, so a close raised during saving is not
        // missed.
        signing.OnClose += (_, _) => signed = true;
        signing.Save(() => Content("Ann's signature"));
        await screen.Until(() => signed);
        Assert.Equal("Ann's signature", await Read(screen.Control<SignatureViewModel>().Value));

        var camera = screen.Control<CameraViewModel>();
        camera.Save(new FileInputData { FileName = "fridge", FileExtension = ".png", FileDirectStream = new Func<Task<Stream>>(() => Task.FromResult(Content("photo"))).ToSome() });
        // Value becomes Some only after the presenter has stored the picture, so the test polls
        // for it.
        await screen.Until(() => camera.Value.IsSome());
        camera.Edit();
        // Opened now holds the signature presenter at index 0 and the annotation presenter at
        // index 1.
        await screen.Until(() => screen.Opened.Count == 2);
        var annotation = new AnnotationViewModel((IAnnotationPresenter)screen.Opened[1]);
        var closed = false;
        annotation.OnClosed += (_, _) => closed = true;
        annotation.Enrol(annotation);
        annotation.Start();
        // Value stays null until the annotation has loaded the photo, which must be the camera's
        // original content.
        await screen.Until(() => annotation.Value != null);
        Assert.Equal("photo", await Read(annotation.Value!.ToSome()));
        // Saving the annotated picture replaces the camera's value, which is checked after the
        // editor closes.
        annotation.Save(() => Task.FromResult(Content("photo with arrows")));
        await screen.Until(() => closed);
        Assert.Equal("photo with arrows", await Read(camera.Value));

        screen.Control<FileGalleryButtonViewModel>().AddFiles([new FileInputData { FileName = "report", FileExtension = ".pdf",
            FileDirectStream = new Func<Task<Stream>>(() => Task.FromResult(Content("%PDF"))).ToSome() }]);
        await screen.Until(() => screen.Controls.OfType<FileGalleryFileViewModel>().Any());
        Assert.Equal("report", screen.Control<FileGalleryFileViewModel>().Name);

        var checks = screen.Control<SubTaskListItemViewModel>();
        // Two errands, neither done, show as the single pill 0/2.
        Assert.Equal(["0/2"], checks.Pills);
        checks.OnOpen();
        await screen.Until(() => screen.Opened.Count == 3);
        var errands = new SubTaskErrandListViewModel((ISubTaskErrandListPresenter)screen.Opened[2]);
        await screen.Until(() => errands.Errands != null);
        var opened = new TaskCompletionSource<ExecutionId>();
        // The handler is attached before OpenErrand so the execution id it reports is captured.
        errands.TransitionedToExecution += (_, args) => opened.TrySetResult(args.ExecutionId);
        errands.OpenErrand(errands.Errands[0]);
        // The errand runs as its own screen, and one Next finishes it with an EndDiagnosticEvent.
        var fridge = await screen.OpenSubWorkflow(await opened.Task);
        Assert.Equal(("Fridge", "Check of Fridge"), (fridge.View.WorkflowName, fridge.Texts[0]));
        fridge.Control<TextInputViewModel>().Value = "Cold";
        await fridge.Next();
        Assert.IsType<EndDiagnosticEvent>(fridge.Event);
        // Refresh is called before polling for the pill to read 1/2.
        checks.Refresh();
        await screen.Until(() => checks.Pills.SequenceEqual(["1/2"]));

        await screen.Next();
        await screen.Pause();
        // Reopen restores the execution from its saved state, and one Back returns to the page
        // holding these controls.
        var resumed = await screen.Reopen();
        await resumed.Back();
        Assert.Equal(("Ann's signature", "photo with arrows", "report", "1/2"), (await Read(resumed.Control<SignatureViewModel>().Value),
            await Read(resumed.Control<CameraViewModel>().Value), resumed.Control<FileGalleryFileViewModel>().Name, resumed.Control<SubTaskListItemViewModel>().Pills.Single()));
        resumed.Control<SubTaskListItemViewModel>().OnOpen();
        await resumed.Until(() => resumed.Opened.Count == 1);
        // The resumed screen has opened nothing else yet, so the errand list presenter is at index
        // 0.
        var done = new SubTaskErrandListViewModel((ISubTaskErrandListPresenter)resumed.Opened[0]).Errands[0];
        Assert.Equal((true, ("note", "Cold")), (done.IsCompleted(), done.Blurbs().Single()));
    }

    /// <summary>
    /// A new stream over the UTF-8 bytes of the text, positioned at its start.
    /// </summary>
    private static Stream Content(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

    /// <summary>
    /// Fails the test when the maybe is empty; otherwise opens the stream and reads it to the end,
    /// and disposing the reader also disposes the stream.
    /// </summary>
    private static async Task<string> Read(IMaybe<Func<Task<Stream>>> content)
    {
        Assert.True(content.TryGetValue(out var open));
        using var reader = new StreamReader(await open());
        return await reader.ReadToEndAsync();
    }
}
