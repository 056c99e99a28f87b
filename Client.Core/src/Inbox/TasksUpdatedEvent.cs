using Client.Glossary;
using ElbeRix.Framework.Util;
using System.Collections.Generic;

namespace Client.Core.Inbox;

/// <summary>
/// Emitted if the existing inbox tasks have been updated.
/// </summary>
public record TasksUpdatedEvent(AppVersionReference InboxAppReference, IReadOnlyCollection<InboxTaskMetadata> NewTasks) : InboxStatusUpdateEvent(InboxAppReference);
