using System.Text.Json.Serialization;
using Client.Glossary;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// An app's workflow as the packing kit reads it: its steps (entry points among them), the script
/// modules it uses, what it preloads, and the workflows embedded in it.
/// </summary>
public sealed class Workflow
{
    [JsonInclude]
    public AppId AppId { get; internal set; }

    [JsonInclude]
    public AppVersion AppVersion { get; internal set; }

    [JsonPropertyName("name")]
    public string WorkflowName { get; init; } = "";

    /// <summary>
    /// The script modules by the name the workflow's scripts reach them under.
    /// </summary>
    public IReadOnlyDictionary<string, ModuleId> Modules { get; init; } = new Dictionary<string, ModuleId>();

    public IReadOnlyList<ModuleProvider> ModuleProviders { get; init; } = [];

    [JsonPropertyName("steps")]
    public IReadOnlyList<WorkflowStep> AllSteps { get; init; } = [];

    [JsonPropertyName("preloadResources")]
    public IReadOnlyList<PreloadResourceConfiguration> PreloadResourceConfigurations { get; init; } = [];

    [JsonPropertyName("inbox")]
    public InboxItemConfiguration? InboxItemConfiguration { get; init; }

    [JsonPropertyName("embedded")]
    public IReadOnlyList<Workflow> EmbeddedWorkflows { get; init; } = [];

    public bool PreventUserGoBack { get; init; }

    public bool PreventUserToPause { get; init; }

    [JsonIgnore]
    public IReadOnlyList<EntryPoint> EntryPoints => [.. AllSteps.OfType<EntryPoint>()];

    public WorkflowStep FindWorkflowStep(StepId id) =>
        AllSteps.FirstOrDefault(step => step.Id == id) ?? throw new KeyNotFoundException($"Workflow '{WorkflowName}' has no step {id}");

    /// <summary>
    /// Takes the app id and version pushed to the packing kit, and lets every step know its workflow.
    /// </summary>
    internal void Attach(IEnumerable<object?> pushed)
    {
        foreach (var value in pushed)
        {
            if (value is AppId appId)
                AppId = appId;
            else if (value is AppVersion appVersion)
                AppVersion = appVersion;
        }
        foreach (var step in AllSteps)
            step.Workflow = this;
        foreach (var embedded in EmbeddedWorkflows)
            embedded.Attach([]);
    }
}
