/*
 * Compares the apps in an old set of packages with those in a new set and sorts them into added,
 * changed and dropped apps. Every old app version is first flattened into one dictionary keyed by
 * app id. Each app in the new packages then takes its id out of that dictionary, so the entries
 * left at the end are the removed apps.
 */
using Client.Glossary;

namespace Client.Core.Applications;

public record AppChanges(IReadOnlyList<App> NewApps, IReadOnlyCollection<NewAppVersionUpdate> UpdatedApps, IReadOnlyCollection<App> RemovedApps);

public record NewAppVersionUpdate(App OldVersion, App NewVersion);

public static class AppChangesCalculator
{
    public static AppChanges Calculate(IReadOnlyDictionary<ApplicationPackageId, AppPackage> oldPackages, ICollection<AppPackage> newPackages)
    {
        var existingApps = CreateExistingApps(oldPackages);

        var updatedApps = new List<NewAppVersionUpdate>();
        var newApps = new List<App>();

        foreach (var newPackage in newPackages)
        {
            foreach (var app in newPackage.AppVersions)
            {
                // Remove both fetches the old version and takes it out of the pool, so only old
                // ids that no new app claims are left over as removed.
                if (!existingApps.Remove(app.AppId, out var oldVersion))
                {
                    // we did not have the app before
                    newApps.Add(app);
                }
                else if (oldVersion != app)
                {
                    // we had the app before, but the versions are different
                    updatedApps.Add(new(oldVersion, app));
                }
            }
        }

        IReadOnlyCollection<App> removedApps;
        if (existingApps.Count != 0)
        {
            removedApps = existingApps.Values;
        }
        else
        {
            removedApps = [];
        }

        return new(newApps, updatedApps, removedApps);
    }

    private static Dictionary<AppId, App> CreateExistingApps(IReadOnlyDictionary<ApplicationPackageId, AppPackage> oldPackages)
    {
        var capacity = 0;

        foreach (var old in oldPackages.Values)
        {
            // The total is summed first so the dictionary is allocated once at full size instead
            // of growing while it is filled.
            capacity += old.AppVersions.Count;
        }

        var existingApps = new Dictionary<AppId, App>(capacity);
        foreach (var old in oldPackages.Values)
        {
            foreach (var app in old.AppVersions)
            {
                // There should never be any duplicates
                existingApps.Add(app.AppId, app);
            }
        }

        return existingApps;
    }
}
