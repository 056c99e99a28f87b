/*
 * Tests flow telemetry set up through dependency injection: ConfigureFlowTelemetry registers
 * IFlowTelemetry and a FlowTelemetrySession whose organization, user, environment and trace sender
 * decide what spans are sent and with which tags. Create registers an organization provider that
 * allows the given organizations and returns both services from one provider, so spans use that
 * session's settings. Flush disposes the telemetry, after which the tests expect sent batches in
 * the sender. RecordingSender keeps each payload as UTF-8 text so the tests can search it for
 * names and ids.
 */
using System.Collections.Concurrent;
using System.Text;
using Client.Glossary;
using Microsoft.Extensions.DependencyInjection;

namespace Telemetry.Tests;

public sealed class FlowTelemetryTests
{
    /// <summary>The tests' own trace sender: it records what it was handed.</summary>
    private sealed class RecordingSender : IFlowTelemetryTraceSender
    {
        /// <summary>
        /// A concurrent queue keeps enqueues safe from whatever thread calls Send.
        /// </summary>
        public ConcurrentQueue<(string Payload, string ContentType)> Sent { get; } = new();

        public ValueTask<bool> Send(ReadOnlyMemory<byte> payload, string contentType, CancellationToken cancellationToken)
        {
            // Protobuf stores strings as UTF-8, so decoding the binary payload lets the tests find
            // span names and ids in it.
            Sent.Enqueue((Encoding.UTF8.GetString(payload.Span), contentType));
            return ValueTask.FromResult(true);
        }
    }

    private sealed class Organizations(params string[] allowed) : ITelemetryOrganizationProvider
    {
        /// <summary>
        /// Ids are compared as strings; Create passes Guid.ToString(), so the session's ids must
        /// format the same way.
        /// </summary>
        public bool IsAllowed(string? organizationId) => allowed.Contains(organizationId);
    }

    /// <summary>
    /// Random ids per run keep the payload searches from matching anything else.
    /// </summary>
    private static readonly Guid Organization = Guid.NewGuid();
    private static readonly Guid OtherOrganization = Guid.NewGuid();

    private static (IFlowTelemetry Telemetry, FlowTelemetrySession Session) Create(params Guid[] allowed)
    {
        var services = new ServiceCollection();
        services.AddSingleton<ITelemetryOrganizationProvider>(new Organizations(allowed.Select(a => a.ToString()).ToArray()));
        services.ConfigureFlowTelemetry();
        var provider = services.BuildServiceProvider();
        return (provider.GetRequiredService<IFlowTelemetry>(), provider.GetRequiredService<FlowTelemetrySession>());
    }

    private static void Flush(IFlowTelemetry telemetry) => ((IDisposable)telemetry).Dispose();

    [Fact]
    public void A_span_reaches_the_sessions_trace_sender_with_the_session_tags()
    {
        var (telemetry, session) = Create(Organization);
        var sender = new RecordingSender();
        var user = Guid.NewGuid();
        session.SetOrganization(new OrganizationId(Organization));
        session.SetUser(new UserId(user));
        session.SetEnvironment(new EnvironmentId(Guid.NewGuid()), "Production");
        session.SetTraceSender(sender);

        telemetry.StartSpan("open-app").Dispose();
        Flush(telemetry);

        // One span gives exactly one batch.
        var (payload, contentType) = Assert.Single(sender.Sent);
        Assert.Equal("application/x-protobuf", contentType);
        Assert.Contains("open-app", payload);
        Assert.Contains(Organization.ToString(), payload);
        Assert.Contains(user.ToString(), payload);
        // The environment was set as "Production" but must appear lowercased in the payload.
        Assert.Contains("production", payload);
        // This text comes from the telemetry setup, not from any session setting made here.
        Assert.Contains("elberix.flow", payload);
    }

    [Fact]
    public void Nothing_is_sent_for_an_organization_that_is_not_allowed()
    {
        var (telemetry, session) = Create(Organization);
        var sender = new RecordingSender();
        session.SetTraceSender(sender);
        // The current organization is not allowed, so no batch at all reaches the sender.
        session.SetOrganization(new OrganizationId(OtherOrganization));
        telemetry.StartSpan("not-allowed").Dispose();
        Flush(telemetry);

        Assert.Empty(sender.Sent);
    }

    [Fact]
    public void Spans_of_another_organization_are_dropped_from_the_batch()
    {
        // Both organizations are allowed, yet the span recorded before switching organizations is
        // dropped from the batch.
        var (telemetry, session) = Create(Organization, OtherOrganization);
        var sender = new RecordingSender();
        session.SetTraceSender(sender);
        session.SetOrganization(new OrganizationId(OtherOrganization));
        telemetry.StartSpan("earlier-organization").Dispose();
        session.SetOrganization(new OrganizationId(Organization));
        telemetry.StartSpan("current-organization").Dispose();
        Flush(telemetry);

        var (payload, _) = Assert.Single(sender.Sent);
        Assert.Contains("current-organization", payload);
        Assert.DoesNotContain("earlier-organization", payload);
    }

    [Fact]
    public void Setting_a_new_sender_disposes_the_one_it_replaces()
    {
        // The session is built directly, without the service provider.
        var session = new FlowTelemetrySession();
        var first = new DisposableSender();

        session.SetTraceSender(first);
        // Setting the same sender again must not dispose it; only replacement by a different
        // sender does.
        session.SetTraceSender(first);
        Assert.False(first.Disposed);
        session.SetTraceSender(new RecordingSender());
        Assert.True(first.Disposed);
    }

    private sealed class DisposableSender : IFlowTelemetryTraceSender, IDisposable
    {
        public bool Disposed { get; private set; }
        public void Dispose() => Disposed = true;
        public ValueTask<bool> Send(ReadOnlyMemory<byte> payload, string contentType, CancellationToken cancellationToken) => ValueTask.FromResult(true);
    }
}
