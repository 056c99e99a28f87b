/*
 * Builds the fixed set of common variables given to flow execution: the supplied environment value
 * plus the user's email, environment type, environment name and client type. All values are read
 * from the current session state each time Create is called, so they reflect the session at that
 * moment. Environment name and type require an active session and throw otherwise, while the user
 * id falls back to "Unknown".
 */
using Client.Core.Login;
using Client.Core.Session;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using System.Collections.Generic;


namespace Client.Core.Execution;

public class CommonVariablesFactory
{
    private readonly IClientStateContainer _clientStateContainer;
    private readonly ClientType _clientType;

    public CommonVariablesFactory(IClientStateContainer clientStateContainer, ClientType clientType)
    {
        _clientStateContainer = clientStateContainer;
        _clientType = clientType;
    }

    private static string GetUserEmail(IClientStateContainer clientStateContainer)
    {
        // Select yields a maybe of a maybe; the first Otherwise turns a missing session into None,
        // and the second turns either kind of None into "Unknown".
        return clientStateContainer.GetSessionStateContainer().GetState().Select(c => c.TokenState.GetEmailOfUser())
            .Otherwise(() => new None<string>()).Otherwise(() => "Unknown");
    }

    internal static string GetEnvName(IClientStateContainer clientStateContainer)
    {
        // With no session state this throws rather than falling back, so Create fails whenever no
        // session exists.
        return clientStateContainer.GetSessionStateContainer().GetState().Select(c => c.CustomerEnvironment.EnvironmentName)
            .Otherwise(() => throw new ProgrammerSanityException("Unable to fetch env name"));
    }

    internal static string GetEnvType(IClientStateContainer clientStateContainer)
    {
        return clientStateContainer.GetSessionStateContainer().GetState()
            .Select(c => c.CustomerEnvironment.EnvironmentType)
            .Otherwise(() => throw new ProgrammerSanityException("Unable to fetch env type"));
    }

    private string GetClientType()
    {
        return _clientType.ToName();
    }

    /// <summary>
    /// The caller's environment value is stored unchanged under "environment", and the other four
    /// entries are text values.
    /// </summary>
    public IEnvironment<Value> Create(Value environment)
    {
        IReadOnlyDictionary<string, Value> clientVariables = new Dictionary<string, Value>
        {
            { "environment", environment},
            { "userId", ValueFactory.Instance.Text(GetUserEmail(_clientStateContainer)) },
            { "environmentType", ValueFactory.Instance.Text(GetEnvType(_clientStateContainer)) },
            { "environmentName", ValueFactory.Instance.Text(GetEnvName(_clientStateContainer)) },
            { "clientType", ValueFactory.Instance.Text(GetClientType()) }
        };
        return new DictionaryEnvironment<Value>(clientVariables, true);
    }
}
