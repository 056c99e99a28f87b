/*
 * Reports a generation run's outcome: the produced tasks or the exception.
 */
using Client.Glossary;
using ElbeRix.Framework;

namespace Client.Core.Inbox;

public record TaskGenerationCompletedEvent(
    AppVersionReference InboxAppReference,
    Result<IReadOnlyList<InboxTask>, Exception> Result);
