/*
 * Shows a MudBlazor dialog that hosts an image annotation editor. The editor is backed by an
 * annotation presenter that the view injector supplies for either a file gallery or a camera
 * instance. ResolveViewModel wraps that presenter in a view model. The view model's OnClosed event
 * and the editor's CloseAction both end in closing the dialog instance. While the view model
 * reports busy, a dark overlay with a spinner covers the content.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Pages.Execution;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;


namespace Client.Web.Component.Shared.Pages.Dialogs;

public class AnnotationDialog : PresenterViewComponentBase<AnnotationViewModel, IAnnotationView, IAnnotationPresenter>
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Inject] private IViewInjector ViewInjector { get; set; } = null!;
    /// <summary>
    /// Only consulted when GalleryInstanceId is null, because GetPresenter checks the gallery id
    /// first.
    /// </summary>
    [Parameter] public CameraInstanceId? CameraInstanceId { get; set; }
    [Parameter] public Guid? GalleryInstanceId { get; set; }
    [Parameter] public FileExtensionType ExtensionType { get; set; }
    
    /// <summary>
    /// Read on every render, so the overlay only tracks the busy state when this component
    /// re-renders.
    /// </summary>
    private bool IsBusy => ComponentViewModel.IsBusy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "annotationDialogContainer");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudOverlay>(3);
            // The overlay is drawn before the editor, so while busy it sits over the editor.
            content.AddComponentParameter(4, "Visible", IsBusy);
            content.AddComponentParameter(5, "DarkBackground", true);
            content.AddComponentParameter(6, "Absolute", true);
            content.AddAttribute(7, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(8);
                overlay.AddComponentParameter(9, "Color", Color.Primary);
                overlay.AddComponentParameter(10, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            content.CloseComponent();

            // Only pictures get an editor (a camera's is a JPG); any other extension type renders the overlay alone.
            if (ExtensionType is FileExtensionType.Image or FileExtensionType.Jpg)
            {
                content.OpenComponent<ImageAnnotation>(11);
                content.AddComponentParameter(12, "ViewModel", ComponentViewModel);
                content.AddComponentParameter(13, "CloseAction", (Action)CloseAction);
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override AnnotationViewModel? ResolveViewModel()
    {
        // Fails hard both when neither id was supplied and when the injector returns no presenter
        // for the given id.
        if (!GetPresenter().TryGetValue(out var presenter))
            throw new ProgrammerSanityException("No presenter found for the given parameters.");
        
        var viewModel = new AnnotationViewModel(presenter);
        // Paired with the unsubscribe in Dispose; the handler keeps this component reachable from
        // the view model until then.
        viewModel.OnClosed += Close;
        return viewModel;
    }

    private IMaybe<IAnnotationPresenter> GetPresenter()
    {
        // If both ids are set, the gallery wins: e.g. gallery and camera ids given yields the
        // gallery presenter.
        if (GalleryInstanceId is not null)
            return ViewInjector.GetGalleryAnnotationPresenter(GalleryInstanceId.Value);

        if (CameraInstanceId is not null)
            return ViewInjector.GetCameraAnnotationPresenter(CameraInstanceId.Value);

        return new None<IAnnotationPresenter>();
    }

    private void Close(object? sender, EventArgs e)
    {
        CloseAction();
    }

    private void CloseAction()
    {
        MudDialog.Close();
    }

    public override void Dispose()
    {
        base.Dispose();
        // Runs after base.Dispose, so ComponentViewModel must still be readable at that point.
        ComponentViewModel.OnClosed -= Close;
    }
}
