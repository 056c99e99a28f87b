/*
 * Exposes a read-only, string-keyed lookup of SVG icon data.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;

namespace Client.Web.Component.Svgs {
  public partial class Svgs {
    /// <summary>
    /// Get-only, so it can be assigned only during construction.
    /// </summary>
    public IReadOnlyDictionary<string, SvgIconData> Icons {get;}
  }
}
