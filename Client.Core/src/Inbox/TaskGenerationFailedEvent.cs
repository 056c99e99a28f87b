using Client.Glossary;
using ElbeRix.Framework.Util;
using System.Collections.Generic;

namespace Client.Core.Inbox;

/// <summary>
/// Emitted if the task generation is not ongoing, but there are no tasks currently present in the inbox due to an error while generating.
/// </summary>
public record TaskGenerationFailedEvent(AppVersionReference InboxAppReference, InboxTaskGenerationError Error, IReadOnlyCollection<InboxTaskMetadata> RunningTasks) : InboxStatusUpdateEvent(InboxAppReference);
