/*
 * Reads a packed workflow from a stream as UTF-8 text, pushing the app id and then the version
 * into the packing kit so it can unpack. Read returns the workflow wrapped as a maybe, and the
 * reader is disposed in the finally block whether unpacking succeeds or throws.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Util;
using System.Text;

namespace Client.Core.Execution;

public class SequentialAppStreamReader : ISequentialAppStreamReader
{
    private readonly IPackingKit _packingKit;

    public SequentialAppStreamReader(IPackingKit packingKit)
    {
        _packingKit = packingKit;
    }

    public async ValueTask<IMaybe<Workflow>> Read(AppId appId, AppVersion appVersion, Stream stream)
    {
        var reader = new StreamReader(stream, Encoding.UTF8);
        try
        {
            // The unpack kit first receives the app id and then the version.
            Workflow? workflow = await _packingKit.ReadAndUnpack<Workflow>(reader,
                 kit =>
                 {
                     kit.Push(appId).Push(appVersion);
                 });

            return workflow.ToMaybe();
        }
        finally
        {
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // reused after Read.
            reader?.Dispose();
        }
    }
}
