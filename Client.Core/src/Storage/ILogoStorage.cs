/*
 * Stores an organization's logo, written through a stream callback and read back as a stream.
 */
using Client.Glossary;
using System.IO;
using System.Text.Json;

namespace Client.Core.Storage;

public interface ILogoStorage
{
    ValueTask<bool> Contains(OrganizationId organizationId);
    ValueTask Clear();
    Task Write(OrganizationId id, Func<Stream, ValueTask> stream);
    Task Remove(OrganizationId id);
    ValueTask<Stream> Read(OrganizationId id);
}
