/*
 * Records one integer per user step instance id; a null id is ignored on Add and gives an empty
 * result on Get, and the first Add for an id wins over later ones.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Misc;

public class UserStepState : IUserStepState
{
    private readonly Dictionary<StepInstanceId, int> _userStepStates = new Dictionary<StepInstanceId, int>();

    public void Add(StepInstanceId? userStepId, int loaded)
    {
        if (userStepId == null)
        {
            return;
        }
        
        if (Get(userStepId).IsNone())
        {
            _userStepStates.Add(userStepId.Value, loaded);
        }
    }

    public IMaybe<int> Get(StepInstanceId? userStepId)
    {
        if (userStepId == null)
        {
            return new None<int>();
        }

        if (_userStepStates.TryGetValue(userStepId.Value, out int value))
        {
            return value.ToSome();
        }

        return new None<int>();
    }

    public void Clear()
    {
        _userStepStates.Clear();
    }
}
