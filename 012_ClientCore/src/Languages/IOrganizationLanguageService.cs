using Client.Core.Login;
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core.Languages;

public interface IOrganizationLanguageService
{
    ValueTask<List<Language>> GetLanguages(Installation installation, AccessToken accessToken, OrganizationId organizationId, ILanguageStorage languageStorage, CancellationToken cancellationToken);
}
