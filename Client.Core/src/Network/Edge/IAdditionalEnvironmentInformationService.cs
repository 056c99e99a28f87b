/*
 * Declares no members of its own.
 */
using Client.Core.Login;
using Client.Glossary;

namespace Client.Core.Network.Edge;

public interface IAdditionalEnvironmentInformationService
{
}
