/*
 * Supplies the signed-in user's email as a login hint, taken from the current session's token
 * state. The result is None when the reader, the session or the email is missing.
 */
using Client.Core.Login;
using Client.Core.Session;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication
{
    public class DefaultLoginHintProvider : ILoginHintProvider
    {
        private readonly Func<IMaybe<ISessionStateReader>> _sessionStateReader;

        public DefaultLoginHintProvider(Func<IMaybe<ISessionStateReader>> sessionStateReader)
        {
            _sessionStateReader = sessionStateReader;
        }

        public IMaybe<string> GetLoginHint()
        {
            return _sessionStateReader.Invoke()
                .Bind(reader => reader.GetState()
                    .Bind(state => state.TokenState.GetEmailOfUser()));
        }
    }
}
