/*
 * Wraps outgoing HTTP sends in a Polly retry pipeline whose only real limit is a time budget, with
 * the retry mode taken per request from RemoteRequestOptions. The retry predicate does all the
 * deciding: it classifies the failure, picks a delay from Retry-After or exponential backoff,
 * checks the delay fits the remaining budget, waits out any disconnected period, and stores the
 * delay in the context properties. The delay generator reads that stored value back, and the retry
 * callback disposes the failed response. The first attempt sends the caller's message; later
 * attempts send one built by CreateNextAttempt.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using Client.Core.Network.Endpoints;
using Polly;
using Polly.Retry;

namespace Client.Core.Network.Resilience
{
    /// <summary>
    ///     Retries requests for a finite amount of time while the application remains online.
    ///     Delivery attempts are conservative: only retry requests we know are not in flight
    ///     (connection establishment failure) unless the endpoint explicitly opts into broader retries
    ///     via <see cref="RemoteRequestOptions"/>.
    /// </summary>
    internal sealed class TransientRetryHandler : DelegatingHandler
    {
        /// <summary>
        /// Per-execution state lives in the pooled context's properties rather than in fields,
        /// because one pipeline instance serves every request sent through this handler.
        /// </summary>
        private static readonly ResiliencePropertyKey<long> RetryStartedAtKey = new("RetryStartedAt");
        private static readonly ResiliencePropertyKey<NetworkRetryMode> RetryModeKey = new("NetworkRetryMode");
        private static readonly ResiliencePropertyKey<TimeSpan> NextDelayKey = new("NextRetryDelay");
        /// <summary>
        /// Lower bound for any server-supplied Retry-After delay, so a zero or already-past value
        /// still waits one second.
        /// </summary>
        private static readonly TimeSpan MinRetryAfter = TimeSpan.FromSeconds(1);

        private readonly IInternetStatusProvider _internetStatusProvider;
        private readonly IConnectivityWaiter _connectivityWaiter;
        private readonly IPlatformNetworkExceptionClassifier _exceptionClassifier;
        private readonly TimeProvider _timeProvider;
        private readonly NetworkResilienceOptions _options;
        private readonly ResiliencePipeline<HttpResponseMessage> _pipeline;

        internal TransientRetryHandler(
            IInternetStatusProvider internetStatusProvider,
            IConnectivityWaiter connectivityWaiter,
            IPlatformNetworkExceptionClassifier exceptionClassifier,
            TimeProvider timeProvider,
            NetworkResilienceOptions options)
        {
            _internetStatusProvider = internetStatusProvider;
            _connectivityWaiter = connectivityWaiter;
            _exceptionClassifier = exceptionClassifier;
            _timeProvider = timeProvider;
            _options = options;

            // MaxRetryAttempts is effectively unbounded, so attempts stop only when the predicate
            // returns false: on cancellation, a non-retryable outcome, an exhausted time budget,
            // or connectivity not returning in time.
            _pipeline = new ResiliencePipelineBuilder<HttpResponseMessage>
            {
                TimeProvider = timeProvider,
            }
            .AddRetry(new RetryStrategyOptions<HttpResponseMessage>
            {
                MaxRetryAttempts = int.MaxValue,
                ShouldHandle = DecideRetryAndWaitForConnectivity,
                DelayGenerator = static args => GetDecidedDelay(args),
                OnRetry = static args => DisposeSupersededResponse(args),
            })
            .Build();
        }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // The retry mode comes from the policy attached to the request; None bypasses the
            // pipeline entirely.
            var retryMode = RemoteRequestOptions.GetPolicy(request).Retry;

            // Any value below None is rejected with ArgumentOutOfRangeException instead of being
            // sent.
            return retryMode switch
            {
                NetworkRetryMode.None => await base.SendAsync(request, cancellationToken),
                > NetworkRetryMode.None =>
                    await SendWithRetry(request, retryMode, cancellationToken),
                _ => throw new ArgumentOutOfRangeException(nameof(request), retryMode, "Unsupported retry mode."),
            };
        }

        private async Task<HttpResponseMessage> SendWithRetry(
            HttpRequestMessage request,
            NetworkRetryMode retryMode,
            CancellationToken cancellationToken)
        {
            // Captured by the attempt lambda so the caller's message is sent once and every later
            // attempt gets a new message.
            var isFirstAttempt = true;
            // The context carries this request's retry state; the finally block returns it to the
            // shared pool even when the pipeline throws.
            var context = ResilienceContextPool.Shared.Get(cancellationToken);
            try
            {
                // The predicate reads the mode back from here and declines every retry when it is
                // absent.
                context.Properties.Set(RetryModeKey, retryMode);

                return await _pipeline.ExecuteAsync(async resilienceContext =>
                {
                    if (isFirstAttempt)
                    {
                        isFirstAttempt = false;
                        return await base.SendAsync(request, resilienceContext.CancellationToken);
                    }
                    // The retry message is disposed once its send completes; only the response
                    // flows back to the pipeline.
                    using var attempt = await RemoteRequestOptions.CreateNextAttempt(request);
                    return await base.SendAsync(attempt, resilienceContext.CancellationToken);
                }, context);
            }
            finally
            {
                ResilienceContextPool.Shared.Return(context);
            }
        }

        private async ValueTask<bool> DecideRetryAndWaitForConnectivity(RetryPredicateArguments<HttpResponseMessage> args)
        {
            // A cancelled request is never retried, whatever its outcome.
            if (args.Context.CancellationToken.IsCancellationRequested)
                return false;
            if (!args.Context.Properties.TryGetValue(RetryModeKey, out var retryMode))
                return false;
            if (!IsRetryable(args.Outcome, retryMode, args.Context.CancellationToken))
                return false;

            // A Retry-After header on the response overrides the computed backoff; exceptions
            // carry no response, so they always use backoff.
            var delay = args.Outcome.Result?.Headers.RetryAfter is { } retryAfter
                ? GetDeltaFromNow(retryAfter)
                : GetBackoffDelay(args.AttemptNumber);

            // The budget clock starts at the first failure rather than the first send, so time
            // spent on the initial attempt is not counted.
            var remainingRetryTime = GetRemainingRetryTime(args.Context);
            // Retries stop once the next delay would use up the rest of the budget; with the
            // four-minute default and thirty-second delays, the last retry is scheduled while more
            // than thirty seconds remain.
            if (remainingRetryTime <= delay)
                return false;

            if (_internetStatusProvider.GetCurrentStatus() == NetworkStatus.Disconnected)
            {
                // Timestamp taken before waiting, so time spent offline can be credited against
                // the delay.
                var offlineSince = _timeProvider.GetTimestamp();
                try
                {
                    if (!await _connectivityWaiter.WaitForConnection(remainingRetryTime, args.Context.CancellationToken))
                        return false;
                }
                catch (OperationCanceledException)
                {
                    // The cancellation exception propagates in place of the failed response, so
                    // the response is disposed here before rethrowing.
                    args.Outcome.Result?.Dispose();
                    throw;
                }

                var waitedFor = _timeProvider.GetElapsedTime(offlineSince);
                // Time spent offline counts toward the delay: a 4-second delay after a 3-second
                // wait becomes 1 second, and after a 10-second wait it becomes zero.
                var remaining = delay - waitedFor;
                delay = remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
            }

            // Stores the delay for GetDecidedDelay and returns true, which is the retry decision
            // itself.
            return SetRetryDelay(args.Context, delay);
        }

        /// <summary>
        /// The first call records the start timestamp in the context and later calls measure from
        /// it, so the result goes negative once the budget is spent.
        /// </summary>
        private TimeSpan GetRemainingRetryTime(ResilienceContext context)
        {
            if (!context.Properties.TryGetValue(RetryStartedAtKey, out var retryStartedAt))
            {
                retryStartedAt = _timeProvider.GetTimestamp();
                context.Properties.Set(RetryStartedAtKey, retryStartedAt);
            }
            return _options.MaxElapsedTime - _timeProvider.GetElapsedTime(retryStartedAt);
        }

        /// <summary>
        /// Shifts InitialDelay left by the attempt number while that number is below
        /// floor(log2(MaxDelay / InitialDelay)), otherwise returns MaxDelay. With the 1 and 30
        /// second defaults the bound is 4, so attempt numbers 0 to 3 wait 1, 2, 4 and 8 seconds and
        /// every later attempt waits 30.
        /// </summary>
        private TimeSpan GetBackoffDelay(int retryAttempt)
        {
            // Also covers ratios of one or less, where the logarithm would not be positive.
            if (_options.InitialDelay >= _options.MaxDelay)
                return _options.MaxDelay;

            // Capping the shift at this count keeps the left shift from overflowing however many
            // attempts have run.
            var minimumAttempts = (int)Math.Floor(Math.Log2((double)_options.MaxDelay.Ticks / _options.InitialDelay.Ticks));
            return retryAttempt < minimumAttempts
                ? TimeSpan.FromTicks(_options.InitialDelay.Ticks << retryAttempt)
                : _options.MaxDelay;
        }

        private TimeSpan GetDeltaFromNow(System.Net.Http.Headers.RetryConditionHeaderValue retryAfter)
        {
            // Uses the relative delta when given, otherwise the time until the absolute date; a
            // date already past gives a negative span, which the floor below lifts to
            // MinRetryAfter.
            var delay = retryAfter.Delta ?? (retryAfter.Date - _timeProvider.GetUtcNow()) ?? TimeSpan.Zero;
            return delay > MinRetryAfter ? delay : MinRetryAfter;
        }

        // Status-based rules only apply when the server explicitly chose to reject the request (and the
        // endpoint permits it) - the server delivered that response, so the processing rules that govern
        // exceptions are not in play.
        private bool IsRetryable(Outcome<HttpResponseMessage> outcome, NetworkRetryMode retryMode, CancellationToken cancellationToken)
        {
            if (outcome.Exception is { } exception)
                return IsExceptionRetryable(exception, retryMode, cancellationToken);
            if (outcome.Result is { } response)
                return IsStatusCodeRetryable(response.StatusCode, retryMode);
            return false;
        }

        /// <summary>
        /// Only modes at or above ServerFailure retry on status; these six codes qualify, and any
        /// other, such as 404, ends retrying with that response.
        /// </summary>
        private static bool IsStatusCodeRetryable(System.Net.HttpStatusCode statusCode, NetworkRetryMode retryMode)
        {
            return retryMode >= NetworkRetryMode.ServerFailure && statusCode switch
            {
                System.Net.HttpStatusCode.RequestTimeout
                or System.Net.HttpStatusCode.TooManyRequests
                or System.Net.HttpStatusCode.ServiceUnavailable => true,

                System.Net.HttpStatusCode.InternalServerError
                or System.Net.HttpStatusCode.BadGateway
                or System.Net.HttpStatusCode.GatewayTimeout => true,

                _ => false,
            };
        }

        private bool IsExceptionRetryable(Exception exception, NetworkRetryMode retryMode, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return false;

            // Walks the exception and each InnerException, so a match at any depth of wrapping
            // makes the failure retryable.
            for (var current = exception; current is not null; current = current.InnerException!)
            {
                // NeverSent: the connection peer actively refused TCP handshakes, so the remote can be confident the request was not promised to be processed.
                // Always retryable for all request types.
                if (retryMode >= NetworkRetryMode.FailedToSend &&
                    _exceptionClassifier.IsRequestNeverSent(current))
                    return true;

                // Delivery indeterminate: we don't know if the server has processed the request.
                // Only safe to retry requests the service has explicitly declared idempotent.
                if (retryMode >= NetworkRetryMode.DeliveryIndeterminate &&
                    _exceptionClassifier.IsDeliveryIndeterminate(current))
                    return true;
            }

            return false;
        }

        internal static bool SetRetryDelay(ResilienceContext context, TimeSpan retryDelay)
        {
            context.Properties.Set(NextDelayKey, retryDelay);
            return true;
        }

        /// <summary>
        /// Returns the delay the predicate stored for this retry; reaching here without one throws.
        /// </summary>
        private static ValueTask<TimeSpan?> GetDecidedDelay(RetryDelayGeneratorArguments<HttpResponseMessage> args)
        {
            if (!args.Context.Properties.TryGetValue(NextDelayKey, out var retryDelay))
                throw new InvalidOperationException("Retry delay requested without a retry decision.");
            return ValueTask.FromResult<TimeSpan?>(retryDelay);
        }

        /// <summary>
        /// The failed response is superseded once a retry is scheduled, so it is disposed here to
        /// free its content.
        /// </summary>
        private static ValueTask DisposeSupersededResponse(OnRetryArguments<HttpResponseMessage> args)
        {
            args.Outcome.Result?.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
