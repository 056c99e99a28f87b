/*
 * Builds the telemetry pipeline. It registers one session object under its reader and writer
 * interfaces, plus an IFlowTelemetry built from that reader. It creates an activity source and a
 * tracer provider that tags spans from the session and sends them through a batched,
 * session-filtered OTLP exporter. It also creates a logger factory whose processor adds session
 * attributes to log records. The tag-name constants are shared by the processors, the filtering
 * exporter and the console exporter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ElbeRix.Framework;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Trace;
using OpenTelemetry.Logs;
using OpenTelemetry.Resources;

namespace Telemetry;

public static class FlowTelemetryBuilder
{
    /// <summary>
    /// The span and log processors write the first four names from the session. All nine make up
    /// the console exporter's context set, and the organization tag drives the export filter.
    /// </summary>
    internal const string OrganizationIdTagName = "flow.organization.id";
    internal const string UserIdTagName = "flow.user.id";
    internal const string EnvironmentIdTagName = "flow.environment.id";
    internal const string EnvironmentTypeTagName = "flow.environment.type";
    internal const string ExecutionIdTagName = "flow.execution.id";
    internal const string LibraryIdTagName = "flow.library.id";
    internal const string LibraryVersionTagName = "flow.library.version";
    internal const string LibraryPackageIdTagName = "flow.library.package.id";
    internal const string UserLanguageTagName = "flow.user.language";
    /// <summary>
    /// Used both as the activity source name and in AddSource, so the tracer collects spans only
    /// from the source created here.
    /// </summary>
    private const string InstrumentationName = "elberix.flow.telemetry";
    private const string ServiceNamespace = "elberix.flow";

    /// <summary>
    /// Registers <see cref="FlowTelemetrySession"/>, its reader and writer interfaces,
    /// plus <see cref="IFlowTelemetry"/>, on <paramref name="services"/>.
    /// </summary>
    /// <remarks>
    /// All consumers resolve to the same <see cref="FlowTelemetrySession"/> instance, so the services
    /// must be registered as Singletons in the parent scope.
    /// </remarks>
    public static void ConfigureFlowTelemetry(
        this IServiceCollection services,
        Action<ResourceBuilder>? configureResource = null,
        Action<ILoggingBuilder>? configureExtraLogging = null)
    {
        services.AddSingleton<FlowTelemetrySession>();
        services.AddSingleton<IFlowTelemetrySessionWriter>(sp => sp.GetRequiredService<FlowTelemetrySession>());
        services.AddSingleton<IFlowTelemetrySessionReader>(sp => sp.GetRequiredService<FlowTelemetrySession>());

        // The factory runs on first resolution. It needs an ITelemetryOrganizationProvider
        // registered elsewhere, or GetRequiredService throws.
        services.AddSingleton<IFlowTelemetry>(sp => CreateFlowTelemetry(
            sp.GetRequiredService<IFlowTelemetrySessionReader>(),
            sp.GetRequiredService<ITelemetryOrganizationProvider>(),
            configureResource,
            configureExtraLogging));
    }

    public static IFlowTelemetry CreateFlowTelemetry(
        IFlowTelemetrySessionReader reader,
        ITelemetryOrganizationProvider organizationProvider,
        Action<ResourceBuilder>? configureResource = null,
        Action<ILoggingBuilder>? configureExtraLogging = null,
        IBackgroundTaskRunner? backgroundTaskRunner = null)
    {
        // Uses the assembly version as the source version, or "0.0.0" when the assembly has none.
        ActivitySource activitySource = new(InstrumentationName,
            typeof(FlowTelemetryBuilder).Assembly.GetName().Version?.ToString() ?? "0.0.0");
        // A null resource action becomes a no-op, and a null runner becomes a new
        // BackgroundTaskRunner.
        var tracerProvider = CreateTraceProvider(configureResource ?? (_ => { }), reader, organizationProvider, backgroundTaskRunner ?? new BackgroundTaskRunner());
        var loggerFactory = CreateLoggerFactory(reader, configureExtraLogging);
        return new FlowTelemetry(activitySource, loggerFactory, tracerProvider);
    }

    private static ILoggerFactory CreateLoggerFactory(IFlowTelemetrySessionReader reader, Action<ILoggingBuilder>? configureExtraLogging)
    {
        return LoggerFactory.Create(builder =>
        {
            // The caller's logging setup runs before the OpenTelemetry provider and its session
            // processor are added.
            configureExtraLogging?.Invoke(builder);
            builder.AddOpenTelemetry(options =>
            {
                options.AddProcessor(new FlowSessionLogProcessor(reader));
            });
        });
    }

    private static TracerProvider CreateTraceProvider(
        Action<ResourceBuilder> addResourceAttributes,
        IFlowTelemetrySessionReader reader,
        ITelemetryOrganizationProvider organizationProvider,
        IBackgroundTaskRunner backgroundTaskRunner)
    {
        // The session processor is registered before the exporting processor, so a span has its
        // session tags before it is queued for export.
        return Sdk.CreateTracerProviderBuilder()
            .AddSource(InstrumentationName)
            .ConfigureResource(res =>
            {
                res.AddAttributes(new KeyValuePair<string, object>[]
                {
                    new("service.namespace", ServiceNamespace),
                });
                // The caller's resource action runs after the service namespace attribute has been
                // added.
                addResourceAttributes(res);
            })
            .AddProcessor(new FlowSessionSpanProcessor(reader))
            .AddProcessor(CreatePlatformTraceExporter(reader, organizationProvider, backgroundTaskRunner))
            .Build();
    }

    internal static BaseProcessor<Activity> CreatePlatformTraceExporter(
        IFlowTelemetrySessionReader reader,
        ITelemetryOrganizationProvider organizationProvider,
        IBackgroundTaskRunner backgroundTaskRunner)
    {
        // The HttpClient is handed to the exporter, which disposes it when the exporter itself is
        // disposed.
        HttpClient httpClient = new(new TraceSenderHttpMessageHandler(reader, backgroundTaskRunner));
        var exporter = new SessionFilteringTraceExporter(reader, httpClient, organizationProvider);

        // Holds up to 2048 spans and exports every 5 seconds in batches of at most 512, with a
        // 30-second export timeout. Spans that arrive while the queue is full are dropped by the
        // batch processor.
        return new BatchActivityExportProcessor(
            exporter,
            maxQueueSize: 2048,
            scheduledDelayMilliseconds: 5000,
            exporterTimeoutMilliseconds: 30000,
            maxExportBatchSize: 512);
    }
}
