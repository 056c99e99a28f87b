/*
 * Builds a path as a chain of names, each linked to its parent; a null Parent ends the chain.
 */
namespace Client.Core.Execution;

public record PinPath(PinPath? Parent, string Name);
