/*
 * Reads a nav app workflow from a JSON stream, cancellably.
 */
namespace Client.Core.Execution;

public interface INavAppWorkflowStreamReader
{
    ValueTask<NavAppWorkflow> Read(Stream jsonStream, CancellationToken cancellationToken);
}
