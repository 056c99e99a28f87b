/*
 * One selectable environment: its id, its display name and its type text.
 */
using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.Env;

public record Environment(EnvironmentId Id, string Name, string Type);
