/*
 * Tags each span at start with the session values set at that moment. A value set later does not
 * reach spans already started.
 */
using System.Diagnostics;
using OpenTelemetry;
using static Telemetry.FlowTelemetryBuilder;

namespace Telemetry;

internal sealed class FlowSessionSpanProcessor(IFlowTelemetrySessionReader reader) : BaseProcessor<Activity>
{
    public override void OnStart(Activity activity)
    {
        // Each null value is skipped, so no tag with that key is added.
        if (reader.OrganizationId is { } organizationId)
            activity.SetTag(OrganizationIdTagName, organizationId);
        if (reader.UserId is { } userId)
            activity.SetTag(UserIdTagName, userId);
        if (reader.EnvironmentId is { } environmentId)
            activity.SetTag(EnvironmentIdTagName, environmentId);
        if (reader.EnvironmentType is { } environmentType)
            activity.SetTag(EnvironmentTypeTagName, environmentType);
    }
}
