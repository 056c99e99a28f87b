using System.Collections.Generic;
using Client.Glossary;

namespace Client.Core.Execution;

/// <summary>
/// Root object of a NavApp flow definition.
/// </summary>
public record NavAppWorkflow(NavAppElementId RootStepId, IReadOnlyList<NavAppStep> Steps);

/// <summary>
/// One workflow step.
/// </summary>
public record NavAppStep(NavAppElementId Id, NavAppStepConfiguration Configuration);
