namespace Telemetry;

/// <summary>
/// Delivers an encoded trace payload for the signed-in session; true when it was delivered.
/// </summary>
public interface IFlowTelemetryTraceSender
{
    ValueTask<bool> Send(ReadOnlyMemory<byte> payload, string contentType, CancellationToken cancellationToken);
}
