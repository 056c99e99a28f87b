namespace Engine.Scripting2.Runtime.Lib.Cryptography;

/// <summary>
/// The cryptography a client offers scripts; no part calls a member of it yet.
/// </summary>
public interface ICryptographyProvider;
