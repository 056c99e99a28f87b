/*
 * Wraps a Monaco standalone code editor as a Blazor component for editing flowscript code.
 * BuildRenderTree renders the editor, wires its init, content-change and key-down events back to
 * this component, and captures the editor instance in _editor. Once OnEditorInit has run,
 * OnParametersSetAsync pushes new Script values from the parent into the editor model and
 * registers type checking. User edits flow the other way, through OnModelContentChanged to
 * OnScriptChanged, and Ctrl+Enter is routed to OnExecute.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BlazorMonaco;
using BlazorMonaco.Editor;
using BlazorMonaco.Languages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;

namespace Client.Web.Component.Shared.Components
{
    public class ScriptView : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the script code to edit.
        /// </summary>
        [EditorRequired, Parameter]
        public string Script { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the script control is readonly.
        /// </summary>
        [Parameter]
        public bool IsReadonly { get; set; }

        /// <summary>
        /// Gets or sets the error messages to show.
        /// </summary>
        [Parameter]
        public IEnumerable<ScriptErrorMessage> Errors { get; set; } = [];

        /// <summary>
        /// Gets or sets a callback that gets called with the new script code when it is changed in the editor.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnScriptChanged { get; set; }

        /// <summary>
        /// Gets or sets a callback that gets called when the user triggers a code execution via the editor shortcut.
        /// </summary>
        [Parameter]
        public EventCallback OnExecute { get; set; }

        /// <summary>
        /// Gets or sets the optional script type checker.
        /// </summary>
        [Parameter]
        public IScriptTypeChecker? TypeChecker { get; set; }

        /// <summary>
        /// Gets or sets the CSS class added to the editor.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Used to register the flowscript theme and to attach the optional type checker to the
        /// editor model.
        /// </summary>
        [Inject]
        private MonacoScriptHelper MonacoScriptHelper { get; set; } = default!;

        /// <summary>
        /// A fresh GUID per instance gives each editor on a page its own element id.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        private StandaloneCodeEditor? _editor;
        /// <summary>
        /// Stays false until OnEditorInit runs, so OnParametersSetAsync leaves the model alone
        /// before the editor exists.
        /// </summary>
        private bool _hasInitialized = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers 0 to 7 are constants so the renderer can match each parameter
            // across re-renders.
            builder.OpenComponent<StandaloneCodeEditor>(0);
            builder.AddComponentParameter(1, "Id", _id);
            builder.AddComponentParameter(2, "CssClass", CssClass);
            builder.AddComponentParameter(3, "OnDidInit", EventCallback.Factory.Create(this, OnEditorInit));
            // Passed as a function rather than a value, so the options are built from Script and
            // IsReadonly only when the editor asks for them.
            builder.AddComponentParameter(4, "ConstructionOptions", new Func<StandaloneCodeEditor, StandaloneEditorConstructionOptions>(EditorConstructionOptions));
            builder.AddComponentParameter(5, "OnDidChangeModelContent", EventCallback.Factory.Create<ModelContentChangedEvent>(this, OnModelContentChanged));
            builder.AddComponentParameter(6, "OnKeyDown", EventCallback.Factory.Create<KeyboardEvent>(this, OnKeyDown));
            // _editor stays null until this capture runs after rendering, which is why every
            // handler checks it first.
            builder.AddComponentReferenceCapture(7, value => _editor = (StandaloneCodeEditor)value);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await MonacoScriptHelper.AddFlowScriptTheme();
            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            if (_hasInitialized == true && _editor is not null)
            {
                var model = await _editor.GetModel();

                if (model is not null)
                {
                    // Comparing first avoids writing back text the user just typed and the parent
                    // echoed through Script, because setting the model raises another
                    // content-change event.
                    var currentScript = await model.GetValue(EndOfLinePreference.TextDefined, false);

                    if (Script != currentScript)
                    {
                        await model.SetValue(Script);
                    }

                    if (TypeChecker is not null)
                    {
                        // With a checker present, this runs on every parameter update and is keyed
                        // to the model's Uri.
                        await MonacoScriptHelper.SetupTypeChecking(TypeChecker, model.Uri);
                    }
                }
            }

            await base.OnParametersSetAsync();
        }

        private async void OnModelContentChanged(ModelContentChangedEvent changed)
        {
            // Empty change sets, a missing editor and read-only mode produce no callback.
            if (changed.Changes.Count == 0 || _editor is null || IsReadonly == true)
            {
                return;
            }

            var script = await _editor.GetValue();

            // Script is updated locally before notifying, so the next OnParametersSetAsync finds
            // no difference unless the parent supplies a different value.
            Script = script;
            await OnScriptChanged.InvokeAsync(script);
        }

        private StandaloneEditorConstructionOptions EditorConstructionOptions(StandaloneCodeEditor editor)
        {
            var options = new StandaloneEditorConstructionOptions();
            options.AutomaticLayout = true;
            options.LineHeight = 19;
            options.Language = "flowscript";
            options.GlyphMargin = false;
            options.Value = Script;
            options.WordWrap = "on";
            options.ScrollBeyondLastLine = false;
            options.ReadOnly = IsReadonly;
            options.LineNumbers = "on";
            options.Padding = new EditorPaddingOptions { Top = 8, Bottom = 8 };
            options.Minimap = new EditorMinimapOptions { Enabled = false };
            options.Folding = false;
            options.WordBasedSuggestions = false;
            options.WordBasedSuggestionsOnlySameLanguage = false;
            options.QuickSuggestionsDelay = 200;

            return options;
        }

        private async void OnEditorInit()
        {
            // The flag is set before the awaits below, so parameter updates that arrive while they
            // are pending already sync into the model.
            _hasInitialized = true;

            if (_editor is not null)
            {
                // Overwrites the value from the construction options with the current Script,
                // which may have changed since those options were built.
                await _editor.SetValue(Script);
                await _editor.AddCommand((int)KeyMod.CtrlCmd | (int)KeyCode.Enter, (_) => { }); // Monaco thinks ctrl+enter is the line feed key (user does not want that)

                if (TypeChecker is not null)
                {
                    var model = await _editor.GetModel();

                    if (model is not null)
                    {
                        await MonacoScriptHelper.SetupTypeChecking(TypeChecker, model.Uri);
                    }
                }
            }
        }

        private void OnKeyDown(KeyboardEvent? ev)
        {
            // Ctrl+Enter runs the script through OnExecute. The command registered in OnEditorInit
            // keeps the editor from also inserting a line.
            if (ev is not null && ev.CtrlKey == true &&  ev.KeyCode == KeyCode.Enter)
            {
                OnExecute.InvokeAsync();
            }
        }

        public void Dispose()
        {
            // Releases the Monaco editor instance, if one was captured, when the component is
            // removed.
            _editor?.Dispose();
        }
    }
}
