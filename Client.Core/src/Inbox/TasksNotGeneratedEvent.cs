using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Inbox;

/// <summary>
/// Emitted if the task generation is not ongoing, and there are no tasks currently present in the inbox.
/// </summary>
public record TasksNotGeneratedEvent(AppVersionReference InboxAppReference) : InboxStatusUpdateEvent(InboxAppReference);
