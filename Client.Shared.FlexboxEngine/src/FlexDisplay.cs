/*
 * Display mode of a style; FlexStyleDefaults chooses Flex.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexDisplay
{
    Flex,
    None
}
