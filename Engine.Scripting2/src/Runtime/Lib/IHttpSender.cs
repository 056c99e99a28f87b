namespace Engine.Scripting2.Runtime.Lib;

/// <summary>
/// Sends the HTTP requests of scripts. The factory makes a fresh message for each attempt; with OpenID
/// parameters the request is sent signed in.
/// </summary>
public interface IHttpSender
{
}
