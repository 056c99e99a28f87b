/*
 * Implements ICryptographyProvider, an interface with no members, and adds nothing of its own.
 */
namespace Engine.Scripting2.Runtime.Lib.Cryptography;

public sealed class DefaultCryptographyProvider : ICryptographyProvider;
