/*
 * Builds a nav app execution for an app version within a package.
 */
using Client.Glossary;

namespace Client.Core.Execution;

public interface INavAppExecutionFactory
{
    Task<NavAppExecution> CreateNavAppExecution(AppVersionReference appVersionReference, ApplicationPackageId applicationPackageId);
}
