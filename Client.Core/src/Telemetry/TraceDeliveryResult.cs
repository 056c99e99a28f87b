/*
 * Enumerates trace upload outcomes: delivered, rejected permanently, rejected temporarily, or
 * unreachable.
 */
namespace Client.Core.Telemetry;

public enum TraceDeliveryResult
{
    Delivered,
    RejectedPermanently,
    RejectedTemporarily,
    Unreachable,
}
