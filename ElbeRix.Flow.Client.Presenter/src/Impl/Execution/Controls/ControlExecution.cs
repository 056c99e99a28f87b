using Client.Glossary;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// What the controls of a user step ask of the execution they are shown in: a binary value (a
/// picture, a file, a signature) keeps its content in the execution's treasurer, and a sub-task's
/// errands run as sub-workflows of the execution.
/// </summary>
public interface IControlExecution
{
    /// <summary>
    /// A binary value whose content the execution's treasurer keeps.
    /// </summary>
    Task<Value> SaveBinary(Func<Task<Stream>> content);

    /// <summary>
    /// Starts the workflow as a sub-workflow with the values as its start variables; the execution
    /// view opens it by the id. At its end it gives the values back to its sub-task.
    /// </summary>
    Task<ExecutionId> StartErrand(AppId workflow, string title, IReadOnlyDictionary<string, Value> values);
}

/// <summary>
/// The content of a binary value as the views read it.
/// </summary>
public static class BinaryValues
{
    public static IMaybe<Func<Task<Stream>>> Content(Value value) =>
        value.IsBinary(out var binary) && binary.Storage is StorageToReadonlyTreasureAdapter storage
            ? new Func<Task<Stream>>(() => storage.Open(binary.Id)).ToSome()
            : Actually.No<Func<Task<Stream>>>();
}
