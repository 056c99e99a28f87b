/*
 * Caches languages per organization. They are written from a language response, read back as a
 * maybe list, and cleared entirely or for one organization.
 */
using Client.Core.Contract;
using Client.Core.Languages;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public interface ILanguageStorage
{
    ValueTask<bool> Contains(OrganizationId organizationId);
    ValueTask Clear();
    ValueTask ClearOrganization(OrganizationId organizationId);
    ValueTask Write(LanguageResponseDto languages);
    ValueTask<IMaybe<List<Language>>> Read(OrganizationId organizationId);
}
