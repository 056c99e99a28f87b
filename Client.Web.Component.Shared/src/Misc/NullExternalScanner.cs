/*
 * Implements the scanner interface with no behavior: it reports no settings, answers every
 * settings update with Unchanged and keeps no receivers, so no scan reaches one.
 */
using ElbeRix.Flow.Client.Presenter.Scanner;

namespace Client.Web.Component.Shared.Misc;

internal class NullExternalScanner : IExternalScanner
{
    public bool HasSettings => false;
    public void DisableScanner()
    {
      
    }

    public void EditSettings(object context)
    {
       
    }

    public void EnableScanner()
    {
       
    }

    public void OnScanned(string value)
    {
        
    }

    public void RegisterScannerReceiver(IExternalScannerReceiver receiver)
    {
        
    }    

    public ScannerSettingsUpdateResult SetSettings(ScannerSettings settings)
    {
        return ScannerSettingsUpdateResult.Unchanged;
    }

    public void UnregisterScannerReceiver(IExternalScannerReceiver receiver)
    {
        
    }
}
