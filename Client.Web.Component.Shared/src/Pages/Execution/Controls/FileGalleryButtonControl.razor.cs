/*
 * Renders a drop area where files can be dropped or picked, and hands the chosen files to the view
 * model as FileInputData entries whose streams open only when asked for. The drag handlers swap
 * the CSS class of the surrounding paper, so it gets a primary border while something is dragged
 * over it. The InputFile limits its picker with an accept list built from the model's allowed
 * types. Rendering is gated by a flag: property changes, view model changes and drag class changes
 * set it, and each finished render clears it. A size-decision event from the model is moved onto
 * the renderer's context and shown as a dialog.
 */
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Interfaces;
using MudBlazor.Services;
using MudBlazor.Utilities;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

using ElbeRix.Framework.Util;

public class FileGalleryButtonControl : BaseControl<FileGalleryButtonViewModel>
{
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		FileGalleryButtonViewModel model;

		// With no bound view model nothing is rendered, so the drop area and all its handlers
		// exist only once a model is available.
		if (TryGetViewModel(out model))
		{
			__builder.OpenComponent<MudPaper>(0);
			// Drag events are wired on both the paper and the input inside it, so the highlight is
			// set or cleared whichever of the two receives the event.
			__builder.AddComponentParameter(1, "ondragenter", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DragEventArgs>((object)this, new Action(SetDragClass)));
			__builder.AddComponentParameter(2, "ondragleave", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DragEventArgs>((object)this, new Action(ClearDragClass)));
			__builder.AddComponentParameter(3, "ondragend", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DragEventArgs>((object)this, new Action(ClearDragClass)));
			__builder.AddComponentParameter(4, "onfocus", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<FocusEventArgs>((object)this, new Action(ControlFocused)));
			__builder.AddComponentParameter(5, "Outlined", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
			// _dragClass is read at render time, so a changed class only appears after a render
			// that ShouldRender lets through; the drag handlers set the flag for that reason.
			__builder.AddComponentParameter(6, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_dragClass));
			__builder.AddAttribute(7, "ChildContent", (MulticastDelegate)new RenderFragment((__builder2) =>
			{
				__builder2.OpenComponent<InputFile>(8);
				__builder2.AddComponentParameter(9, "OnChange", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<InputFileChangeEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<InputFileChangeEventArgs>((object)this, new Action<InputFileChangeEventArgs>(OnInputFileChanged))));
				__builder2.AddComponentParameter(10, "ondragenter", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DragEventArgs>((object)this, new Action(SetDragClass)));
				__builder2.AddComponentParameter(11, "ondragleave", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DragEventArgs>((object)this, new Action(ClearDragClass)));
				__builder2.AddComponentParameter(12, "ondragend", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DragEventArgs>((object)this, new Action(ClearDragClass)));
				// The browser picker allows choosing several files only when the model's
				// AllowAddMany is true.
				__builder2.AddComponentParameter(13, "multiple", model.AllowAddMany);
				// For example, AllowedFileTypes of "jpg", ".png" and "" gives the accept value
				// ".jpg, .png".
				__builder2.AddComponentParameter(14, "accept", CheckList(model));
				__builder2.AddComponentParameter(15, "class", "fileFileDropArea fileFileDropAreaInput");
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(16, "\r\n\r\n        ");
				__builder2.OpenComponent<MudText>(17);
				__builder2.AddComponentParameter(18, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.body1));
				__builder2.AddAttribute(19, "ChildContent", (MulticastDelegate)new RenderFragment((__builder3) =>
				{
                    // When Strings is null, null content is added and the text stays empty instead
                    // of throwing.
                    __builder3.AddContent(20, model.Strings?.FileDropAreaText);
                }));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(21, "\r\n        ");
				__builder2.OpenComponent<MudText>(22);
				__builder2.AddComponentParameter(23, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.body1));
				__builder2.AddComponentParameter(24, "Class", "fileDropAreaBrowse");
				__builder2.AddAttribute(25, "ChildContent", (MulticastDelegate)new RenderFragment((__builder3) =>
				{
                    __builder3.AddContent(26, model.Strings?.Browse);
                }));
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
		}
	}

	protected override bool ShouldRender()
	{
		return _shouldRender;
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// Clearing the flag after each completed render means later StateHasChanged calls are
		// skipped until a property change, view model change or drag handler sets it again.
		_shouldRender = false;
		await base.OnAfterRenderAsync(firstRender);
	}

	protected override void RegisterEvents(FileGalleryButtonViewModel model)
	{
		// UnregisterEvents removes the same method group, so the two must stay paired or the
		// component stays attached to an old model's event.
		model.PromptedSizeDecision += OnPromptedResizeDecision;
	}

	protected override void ViewModelChanged(FileGalleryButtonViewModel model)
	{
		// A newly bound view model needs a render even if none of its properties has changed.
		_shouldRender = true;
    }

	protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		_shouldRender = true;
		base.OnPropertyChanged(sender, e);
	}

	private string CheckList(FileGalleryButtonViewModel model)
	{
		if (model.AllowedFileTypes == null)
		{
			return string.Empty;
		}

		// Null and empty entries are dropped, and a leading dot is added where it is missing:
		// "pdf" becomes ".pdf" while ".pdf" is kept as is. A null list gives an empty string.
		return string.Join(", ", model.AllowedFileTypes.Where(x => !string.IsNullOrEmpty(x)).Select(x => x.StartsWith(".") ? x : $".{x}"));
	}

	protected override void UnregisterEvents(FileGalleryButtonViewModel model)
	{
        model.PromptedSizeDecision -= OnPromptedResizeDecision;
	}

	private void OnPromptedResizeDecision(object? sender, PromptSizeDecisionEventArgs e)
	{
		// The event may be raised outside the renderer's context, so the dialog is opened through
		// InvokeAsync. The returned task is not awaited; it is passed to CatchAndLog instead.
		InvokeAsync(() => ShowResizeDecision(e)).CatchAndLog();
	}

	private async Task ShowResizeDecision(PromptSizeDecisionEventArgs e)
	{
        FileGalleryButtonViewModel model;

        // The model may have been unbound between raising the event and running this on the
        // renderer, in which case no dialog is shown.
        if (!TryGetViewModel(out model))
		{
			return;
		}

        var options = new DialogOptions {  };

		// MudBlazor matches these keys by name to parameters of SizeDecisionDialog, so renaming
		// either side breaks the binding.
		var parameters = new DialogParameters
		{
			{ "ResizeAction", e.SizeMode },
			{ "Strings", model.Strings }
		};

		// The title is null when Strings is null. Only the showing of the dialog is awaited; its
		// result is not read here.
		await DialogService.ShowAsync<SizeDecisionDialog>(model.Strings?.ResizeTitle, parameters, options);
	}

	private void OnInputFileChanged(InputFileChangeEventArgs e)
	{
		ControlFocused();

		FileGalleryButtonViewModel model;

		if(!TryGetViewModel(out model))
		{
			return;
		}

		// Dropping onto the input ends the drag without a dragleave, so the highlight is reset
		// here.
		ClearDragClass();

        // int.MaxValue lifts the count limit of GetMultipleFiles, and long.MaxValue lifts the size
        // limit of OpenReadStream. The stream opens only when the func is invoked. For
        // "report.final.pdf", FileExtension is ".pdf" and FileName is "report.final".
        model.AddFiles(e.GetMultipleFiles(int.MaxValue).Select(f => new FileInputData()
        {
            FileExtension = Path.GetExtension(f.Name),
            FileName = Path.GetFileNameWithoutExtension(f.Name),
            FileDirectStream = new Func<Task<Stream>>(() => Task.FromResult(f.OpenReadStream(long.MaxValue))).ToSome()
        }));
    }

	private void SetDragClass()
	{
		_shouldRender = true;
		// The highlight is the default class plus mud-border-primary.
		_dragClass = $"relative rounded-lg border-2 border-dashed pa-4 mt-4 mud-width-full mud-height-full fileFileDropArea fileDropAreaContainer mud-border-primary";
	}

	private void ClearDragClass()
	{
		_shouldRender = true;
		_dragClass = DefaultDragClass;
	}

    [Inject]
    private IDialogService DialogService { get; set; }

    private const string DefaultDragClass = $"relative rounded-lg border-2 border-dashed pa-4 mt-4 mud-width-full mud-height-full fileFileDropArea fileDropAreaContainer";
	private string _dragClass = DefaultDragClass;
	/// <summary>
	/// Starts true so the renders before the first completed render are not suppressed.
	/// </summary>
	private bool _shouldRender = true;
}
