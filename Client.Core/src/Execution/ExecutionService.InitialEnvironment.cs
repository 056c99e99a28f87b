using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public partial class ExecutionService
{
    /// <summary>
    /// The common variables of the session (environment, user, client) with the given variables
    /// over them, so a start parameter of the same name wins.
    /// </summary>
    private Task<IEnvironment<Value>> CreateInitialEnvironment(IMaybe<IEnvironment<Value>> environment)
    {
        var clientStateContainer = GetCurrentClientStateContainerOrFail();
        var variables = new CommonVariablesFactory(clientStateContainer, _clientContext.ClientType)
            .Create(clientStateContainer.GetState().GetEnvironmentVariable())
            .ToDictionary();
        foreach (var (name, value) in environment.Otherwise(EmptyEnvironment<Value>.Instance))
            variables[name] = value;
        return Task.FromResult<IEnvironment<Value>>(new DictionaryEnvironment<Value>(variables));
    }
}
