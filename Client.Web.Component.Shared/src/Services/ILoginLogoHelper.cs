/*
 * Exposes a login logo, its style, and whether a logo exists at all.
 */
using Client.Web.Component.Shared.Models;

namespace Client.Web.Component.Shared.Services;

public interface ILoginLogoHelper
{
    bool HasLogo();
    IconSvgInformation GetLogo();
    IconSvgStyle GetStyle();
}
