/*
 * Defines three sort states for the diagnostics table. None is the first member, so it has value
 * zero and is the enum's default value.
 */
using Client.Glossary;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.Web.Component.Shared.Pages.Execution.Diagnostics;

public enum SortDirection
{
    None,
    ASC,
    DESC
}
