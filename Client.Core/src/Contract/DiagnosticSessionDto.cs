using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Contract;

/// <summary>
/// Saved diagnostic session; AssetVersions maps each asset id to its pinned version, and
/// Breakpoints lists the steps where execution pauses.
/// </summary>
public sealed record DiagnosticSessionDto(
    Guid Id,
    Guid OrganizationId,
    Guid VersionId,
    Guid PackageId,
    Dictionary<Guid, AssetVersionInfoDto> AssetVersions,
    string StartParameterExpression,
    bool IsInbox,
    bool IsComponent,
    bool HasSuitcases,
    DiagnosticSessionPresentationDto Presentation,
    List<StepInfoDto> Breakpoints
);

public sealed record StepInfoDto(
    Guid StepId
);

/// <summary>
/// Display details only; SavedAt and BasedOnVersion are kept as text, so they are shown as received
/// and not parsed.
/// </summary>
public sealed record DiagnosticSessionPresentationDto(
    string Title,                // Заголовок сессии
    string Icon,                 // Иконка сессии
    string Color,                // Цвет сессии
    string SavedByUser,          // Имя пользователя, сохранившего сессию
    string SavedAt,              // Дата сохранения сессии
    string BasedOnVersion        // Версия приложения, на основе которой была создана сессия
);

public sealed record AssetVersionInfoDto(
    Guid Version
);
