/*
 * Reads an app's workflow from a stream for a given id and version, possibly none.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public interface ISequentialAppStreamReader
{
    ValueTask<IMaybe<Workflow>> Read(AppId appId, AppVersion appVersion, Stream stream);
}
