/*
 * The two environment kinds the contract DTOs distinguish: cloud and edge.
 */
namespace Client.Core.Contract;

public enum EnvironmentKindDto
{
    Cloud,
    Edge,
}
