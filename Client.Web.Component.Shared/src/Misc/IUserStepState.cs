/*
 * Stores an int per nullable step instance id; Get returns it wrapped in IMaybe.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Misc;

public interface IUserStepState
{
    public void Add(StepInstanceId? userStepId, int loaded);
    
    public IMaybe<int> Get(StepInstanceId? userStepId);
    
    public void Clear();
}
