/*
 * Enumeration of a none value and two option choices.
 */
namespace Client.ViewModels.Controls;

public enum Options
{
    None,
    OptionOne,
    OptionTwo
}
