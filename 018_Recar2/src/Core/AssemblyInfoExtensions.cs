/*
 * Builds display strings for the application from an AssemblyInfo. GetApplicationName joins
 * product and title, and GetApplicationVersion forms a short version from the version numbers and
 * the build configuration. GetApplicationFullVersion prefers the informational version and falls
 * back to GetApplicationVersion, and GetApplicationFullName combines the name, the full version
 * and an optional commit timestamp.
 */
using System.Globalization;
using System.Text;
using Dalledor.Framework;
using Dalledor.Verify;

// ReSharper disable once CheckNamespace
namespace Recar2.Core
{
    public static class AssemblyInfoExtensions
    {
        /// <summary>
        /// Возвращает имя приложения в формате "{Produce}: {Title}"
        /// </summary>
        /// <param name="info">Информация о сборке</param>
        /// <returns>Имя приложения</returns>
        public static string GetApplicationName(this AssemblyInfo info)
        {
            Argument.IsNotNull(info, nameof(info));
            
            // Invariant culture gives the same text on every machine; product "P" and title "T"
            // give "P: T".
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}",
                info.Product, info.Title);
        }

        public static string GetApplicationFullName(this AssemblyInfo info)
        {
            StringBuilder result = new StringBuilder();
            // A hyphen joins the name and the full version, and a commit timestamp, when present,
            // is added as one more hyphenated part in day.month.year hour:minute:second form.
            result.AppendFormat(CultureInfo.InvariantCulture, "{0}-{1}", GetApplicationName(info), info.GetApplicationFullVersion());

            if (info.CommitDate.HasValue)
                result.AppendFormat(CultureInfo.InvariantCulture, "-{0:dd.MM.yyyy HH:mm:ss}", info.CommitDate.Value);

            return result.ToString();
        }

        /// <summary>
        /// Возвращает версию приложения в формате "__.__-{configuration}"
        /// </summary>
        /// <param name="info">Информация о сборке</param>
        /// <returns>Версия приложения</returns>
        public static string GetApplicationVersion(this AssemblyInfo info)
        {
            Argument.IsNotNull(info, nameof(info));

            var version = info.Version;
            StringBuilder result = new StringBuilder();
            result.AppendFormat("{0}.{1}", version.Major, version.Minor);

            if (version.Build != 0)
                result.AppendFormat(".{0}", version.Build);

            // A configuration that is blank or exactly two single quotes adds no suffix; "Release"
            // turns "3.1" into "3.1-Release".
            if (!string.IsNullOrWhiteSpace(info.Configuration) &&
                !info.Configuration.Equals("''", System.StringComparison.Ordinal))
            {
                result.AppendFormat("-{0}", info.Configuration);
            }

            return result.ToString();
        }

        public static string GetApplicationFullVersion(this AssemblyInfo info)
        {
            // The replacements collapse a doubled hyphen, and a hyphen, two quotes and a hyphen,
            // to one hyphen, so "1.2--x" and "1.2-''-x" both become "1.2-x".
            return (info.InformationalVersion ?? GetApplicationVersion(info)).Replace("--", "-").Replace("-\'\'-", "-");
        }
    }
}
