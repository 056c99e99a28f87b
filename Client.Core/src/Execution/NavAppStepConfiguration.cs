using Client.Glossary;

namespace Client.Core.Execution;

/// <summary>
/// Contains all data required to run one NavApp step.
/// </summary>
/// <param name="Type">Type of configuration.</param>
/// <param name="LayoutElementDefinition">Root element tree; element types are embedded at parse time.</param>
public record NavAppStepConfiguration(
    string Type,
    NavAppElement LayoutElementDefinition);
