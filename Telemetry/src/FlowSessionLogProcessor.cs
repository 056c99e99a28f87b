/*
 * Appends the session's organization, user and environment values as attributes to each log record
 * as it ends. Values are read from the session reader at that moment, so a record carries whatever
 * is set when it is processed.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OpenTelemetry;
using OpenTelemetry.Logs;
using static Telemetry.FlowTelemetryBuilder;

namespace Telemetry;

internal sealed class FlowSessionLogProcessor(IFlowTelemetrySessionReader reader) : BaseProcessor<LogRecord>
{
    public override void OnEnd(LogRecord logRecord)
    {
        var tags = new List<KeyValuePair<string, object?>>();
        if (reader.OrganizationId is { } organizationId)
            tags.Add(new(OrganizationIdTagName, organizationId));
        if (reader.UserId is { } userId)
            tags.Add(new(UserIdTagName, userId));
        if (reader.EnvironmentId is { } environmentId)
            tags.Add(new(EnvironmentIdTagName, environmentId));
        if (reader.EnvironmentType is { } environmentType)
            tags.Add(new(EnvironmentTypeTagName, environmentType));
        // When no session value is set, the record's attributes are left untouched.
        if (tags.Count == 0)
            return;

        var existing = logRecord.Attributes;
        // When attributes already exist, the new list holds them first and the session tags after.
        // Keys that appear in both are not removed.
        logRecord.Attributes = existing is null ?
            tags :
            [
                .. existing,
                .. CollectionsMarshal.AsSpan(tags),
            ];
    }
}
