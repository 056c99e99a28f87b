/*
 * Combines a persistent reader and writer into one session-state store. Read returns nothing when
 * no stored state exists and otherwise returns the reader's result. Write and Clear forward to the
 * writer.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Session;

public class SessionStateStorage : ISessionStateStorage
{
    
    private readonly IPersistentSessionStateReader _reader;
    private readonly IPersistentSessionStateWriter _writer;

    public SessionStateStorage(IPersistentSessionStateReader reader, IPersistentSessionStateWriter writer)
    {
        _reader = reader;
        _writer = writer;
    }

    public async ValueTask<IMaybe<SessionState>> Read()
    {
        // Checking existence first lets a missing store count as no session.
        if (!await _reader.Exists())
            return Actually.No<SessionState>();
        return await _reader.Read();
    }

    public async ValueTask Write(SessionState sessionState)
    {
        await _writer.Write(sessionState);
    }
    
    public async ValueTask Clear()
    {
        await _writer.Clear();
    }
}
