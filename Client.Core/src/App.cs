/*
 * Defines an app record whose equality compares its component-version dictionary by content
 * instead of by reference, plus a package record that groups app versions. Equals first checks the
 * equality contract and then AreEquivalent, which compares each property in turn and hands the
 * dictionary to ComponentVersionsHaveChanged. GetHashCode hashes the same fields and folds the
 * dictionary through GetComponentVersionsHash, so apps that compare equal also hash alike.
 */
using System.Collections.Immutable;
using Client.Glossary;

namespace Client.Core;

public record App(
	AppId AppId,
	AppVersion VersionId,
	AppContentKey ContentKey,
	bool IsInbox,
	bool HasErrors,
	string VersionNumber,
	bool ShowInClients,
	string Title,
	string Description,
	string Icon,
	string Color,
	bool HasPreload,
	IReadOnlyDictionary<AppId, AppVersion> ComponentVersions,
	AppArchitectureType Architecture)
{
	/// <summary>
	/// Matching EqualityContract keeps an instance of a derived record from equaling a base App
	/// with the same values.
	/// </summary>
	public virtual bool Equals(App? other) => other is not null
													&& (ReferenceEquals(this, other) || (EqualityContract == other.EqualityContract && AreEquivalent(this, other)));

	public override int GetHashCode()
	{
		var hash = new HashCode();
		hash.Add(EqualityContract);
		hash.Add(AppId);
		hash.Add(VersionId);
		hash.Add(ContentKey);
		hash.Add(IsInbox);
		hash.Add(HasErrors);
		hash.Add(VersionNumber);
		hash.Add(ShowInClients);
		hash.Add(Title);
		hash.Add(Description);
		hash.Add(Icon);
		hash.Add(Color);
		hash.Add(HasPreload);
		hash.Add(Architecture);
		hash.Add(GetComponentVersionsHash(ComponentVersions));
		return hash.ToHashCode();
	}

	private static bool AreEquivalent(App left, App right) =>
		left.AppId == right.AppId
			&& left.VersionId == right.VersionId
			&& left.ContentKey == right.ContentKey
			&& left.IsInbox == right.IsInbox
			&& left.HasErrors == right.HasErrors
			&& left.VersionNumber == right.VersionNumber
			&& left.ShowInClients == right.ShowInClients
			&& left.Title == right.Title
			&& left.Description == right.Description
			&& left.Icon == right.Icon
			&& left.Color == right.Color
			&& left.HasPreload == right.HasPreload
			&& left.Architecture == right.Architecture
			&& !ComponentVersionsHaveChanged(left.ComponentVersions, right.ComponentVersions);

	/// <summary>
	/// XOR of per-entry hashes does not depend on enumeration order, so {A:1, B:2} and {B:2, A:1}
	/// hash the same; an empty dictionary gives 0.
	/// </summary>
	private static int GetComponentVersionsHash(IReadOnlyDictionary<AppId, AppVersion> componentVersions)
	{
		int hash = 0;
		foreach ((AppId appId, AppVersion version) in componentVersions)
			hash ^= HashCode.Combine(appId, version);

		return hash;
	}

	/// <summary>
	/// Equal counts plus every updated key found in existing with an equal version means the key
	/// sets match; for example, {A:1, B:2} against {A:1, C:2} passes the count check but returns
	/// true at C.
	/// </summary>
	private static bool ComponentVersionsHaveChanged(IReadOnlyDictionary<AppId, AppVersion> existing, IReadOnlyDictionary<AppId, AppVersion> updated)
	{
		if (ReferenceEquals(existing, updated))
			return false;

		if (existing.Count != updated.Count)
			return true;

		foreach ((AppId appId, AppVersion version) in updated)
		{
			if (!existing.TryGetValue(appId, out AppVersion existingVersion) || existingVersion != version)
				return true;
		}

		return false;
	}
}

public record AppPackage(
	ApplicationPackageId Id,
	string Title,
	string Icon,
	string Color,
	ImmutableList<App> AppVersions);
