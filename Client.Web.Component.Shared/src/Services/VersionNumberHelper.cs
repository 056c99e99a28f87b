using System.Reflection;
using static System.Decimal;

namespace Client.Web.Component.Shared.Services
{
    public static class VersionNumberHelper
    {
        public static string? VersionNumber()
        {
            return Version;
        }

        /// <summary>
        /// If the assembly has no version, the null-forgiving access throws while the type is being
        /// initialized.
        /// </summary>
        private static readonly string Version =
            $"{typeof(VersionNumberHelper).GetTypeInfo().Assembly.GetName().Version!.Major}." +
            $"{typeof(VersionNumberHelper).GetTypeInfo().Assembly.GetName().Version!.Minor}." +
            $"{typeof(VersionNumberHelper).GetTypeInfo().Assembly.GetName().Version!.Build}";
    }
}
