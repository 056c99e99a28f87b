/*
 * Joins reading and writing job state, adding no members.
 */
namespace Client.Core.Execution;

public interface IJobStateContainer : IJobStateReader, IJobStateWriter;
