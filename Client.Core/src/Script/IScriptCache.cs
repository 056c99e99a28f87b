/*
 * Stores a script per app id asynchronously, and reads it back synchronously as a maybe.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Script;

public interface IScriptCache
{
    Task StoreScript(AppId id, string script);
    IMaybe<string> GetScript(AppId id);
}
