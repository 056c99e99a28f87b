/*
 * Declares an empty component with no parameters, state or behavior.
 */
using Microsoft.AspNetCore.Components;

namespace Client.Web.Component.Shared.Pages.NavApp;

public class PdfAnnotation : ComponentBase
{
}
