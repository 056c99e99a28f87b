/*
 * Saves the session state as JSON under the key cloud_session in SecureSessionStorage and serves
 * as its reader, its writer and its storage. Every operation logs and swallows its own exceptions.
 * The work is synchronous and is returned as already completed ValueTasks.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Client.Core;
using Client.Core.Session;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Framework.Util;

namespace Client.Web.Forms;

public class SessionPersistentStorage : ISessionStateStorage,
    IPersistentSessionStateReader,
    IPersistentSessionStateWriter
{
    private const string SessionKey = "cloud_session";

    private readonly SecureSessionStorage _secureSessionStorage;
    private readonly IExceptionCaughtLogger _caughtLogger;

    public SessionPersistentStorage(
        SecureSessionStorage secureSessionStorage,
        IExceptionCaughtLogger caughtLogger)
    {
        _secureSessionStorage = secureSessionStorage;
        _caughtLogger = caughtLogger;
    }

    public ValueTask<IMaybe<SessionState>> Read()
    {
        try
        {
            // A missing entry comes back as an empty string, which makes Deserialize throw a
            // JsonException. That exception is logged and the result is an empty Maybe.
            var jsonString = _secureSessionStorage.ReadEntry(SessionKey);
            var state = JsonSerializer.Deserialize(jsonString, ClientCoreJsonContext.Default.SessionState);
            return ValueTask.FromResult(state.ToMaybe());
        }
        catch (Exception e)
        {
            _caughtLogger.Caught(e);
            return ValueTask.FromResult(Actually.No<SessionState>());
        }
    }

    public ValueTask<bool> Exists()
    {
        try
        {
            var hasEntry = _secureSessionStorage.HasEntry(SessionKey);
            return ValueTask.FromResult(hasEntry);
        }
        catch (Exception e)
        {
            _caughtLogger.Caught(e);
            return ValueTask.FromResult(false);
        }
    }

    public ValueTask Write(SessionState sessionState)
    {
        try
        {
            // Uses the same ClientCoreJsonContext metadata as Read, so whatever is written here
            // can be read back the same way.
            var jsonString = JsonSerializer.Serialize(sessionState, ClientCoreJsonContext.Default.SessionState);
            _secureSessionStorage.AddEntry(SessionKey, jsonString);
        }
        catch (Exception e)
        {
            _caughtLogger.Caught(e);
        }

        return ValueTask.CompletedTask;
    }

    public async ValueTask Clear()
    {
        try
        {
            // Exists returns false when its own check fails, so in that case the delete is
            // skipped.
            if (await Exists())
            {
                _secureSessionStorage.DeleteEntry(SessionKey);
            }
        }
        catch (Exception e)
        {
            _caughtLogger.Caught(e);
        }
    }
}
