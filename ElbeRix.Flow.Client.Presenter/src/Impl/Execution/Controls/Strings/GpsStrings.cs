/*
 * Supplies the GPS control's texts through Translate on every read. Accuracy keeps a {0}
 * placeholder for the number of metres.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class GpsStrings(Translations translations) : IGpsStrings
{
    public string Accuracy => translations.Translate("Gps.Accuracy", "Accurate to {0} m");
    public string Locate => translations.Translate("Gps.Locate", "Tap to find the location.");
    public string NotFound => translations.Translate("Gps.NotFound", "The location could not be found.");
}
