/*
 * Abstract base for inbox status events carrying the inbox app reference.
 */
using Client.Glossary;

namespace Client.Core.Inbox;

public abstract record InboxStatusUpdateEvent(AppVersionReference InboxAppReference);
