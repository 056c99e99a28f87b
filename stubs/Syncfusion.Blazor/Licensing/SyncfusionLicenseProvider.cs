// Stands in for Syncfusion.Licensing's SyncfusionLicenseProvider. A licence check: this stand-in has
// no way to validate a key, so it refuses every key and nothing is ever registered as licensed.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    public static void RegisterLicense(string licenseKey)
    {
        Console.Error.WriteLine("Syncfusion licence key refused: the stand-in accepts no key.");
    }
}
