/*
 * Declares no members of its own.
 */
using Client.Core.Login;
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core.Languages;

public interface IOrganizationLanguageService
{
}
