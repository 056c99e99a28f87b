using System.Text.Json.Serialization;
using Client.Glossary;
using ElbeRix.Flow.Engine.Model.Instructions;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// A step of a workflow; its "kind" names the step type in the stored form. A step goes on to
/// <see cref="Next"/>; an irreversible one cannot be crossed when moving back.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(EntryPoint), "start")]
[JsonDerivedType(typeof(UserEntryPoint), "userStart")]
[JsonDerivedType(typeof(UserStep), "user")]
[JsonDerivedType(typeof(MachineStep), "machine")]
[JsonDerivedType(typeof(Assignment), "assignment")]
[JsonDerivedType(typeof(Decision), "decision")]
[JsonDerivedType(typeof(Assertion), "assertion")]
[JsonDerivedType(typeof(SubWorkflowStep), "subWorkflow")]
[JsonDerivedType(typeof(QueueStep), "queue")]
[JsonDerivedType(typeof(EndStep), "end")]
public abstract class WorkflowStep
{
    public StepId Id { get; init; }
    public string Name { get; init; } = "";
    public StepId? Next { get; init; }
    public bool Irreversible { get; init; }

    [JsonIgnore]
    public Workflow Workflow { get; internal set; } = null!;
}
