using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Inbox;

/// <summary>
/// Emitted if tasks are currently being generated. This will happen after a new reload, or when generation is
/// triggered manually.
/// </summary>
public record TasksGenerationInProgressEvent(AppVersionReference InboxAppReference) : InboxStatusUpdateEvent(InboxAppReference);
