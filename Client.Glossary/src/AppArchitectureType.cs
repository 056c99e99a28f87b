/*
 * Lists the two architecture kinds an application can be classified as.
 */
namespace Client.Glossary;

public enum AppArchitectureType
{
    Sequential,
    Navigational
}
