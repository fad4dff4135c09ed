/*
 * Reads the package type and version from an installer script file through an IFileWrapper,
 * re-reading every line of the file on each property access. Each value comes from the first line
 * that starts with a given key, taking the text after that line's first '='.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Gardalor.FileSystem;

namespace Configurator.ServerUpdate
{
    internal class IssFile
    {
        #region константы
        private const string LiteNameUpperCase = "LITE";
        private const string UltraNameUpperCase = "ULTRA";
        #endregion

        #region readonly поля
        private readonly IFileWrapper _fileWrapper;
        #endregion

        #region свойства

        public bool IsExist => _fileWrapper.IsExist;
        
        public string UpdatePackageVersion => GetUpdatePackageVersion();

        public String UpdatePackageType => GetUpdatePackageType();

        public string FullPath => _fileWrapper.FullPath;
        #endregion

        #region ctor

        public IssFile(IFileWrapper fileWrapper)
        {
            _fileWrapper = fileWrapper;
        }
        #endregion

        #region private методы

        private string GetUpdatePackageVersion()
        {
            if (!IsExist)
            {
                throw new FileNotFoundException(FullPath);
            }
            // Example: "AppVersion=2.5.1" yields "2.5.1". Spaces around '=' are kept. A matching
            // line without '=' yields the whole line, because IndexOf returns -1. No AppVersion
            // line gives an empty string, which UpdateUnpacker rejects as an incorrect installer.
            var versionLine =_fileWrapper.ReadAllLines().FirstOrDefault(s => s.StartsWith("AppVersion", StringComparison.CurrentCultureIgnoreCase));
            if (string.IsNullOrEmpty(versionLine))
            {
                return string.Empty;
            }
            return versionLine.Substring(versionLine.IndexOf("=", StringComparison.Ordinal) + 1);
        }

        private string GetUpdatePackageType()
        {
            if (!IsExist)
            {
                throw new FileNotFoundException(FullPath);
            }            
            var versionLine = _fileWrapper.ReadAllLines().FirstOrDefault(s => s.StartsWith("AppName", true, CultureInfo.InvariantCulture));
            if (string.IsNullOrEmpty(versionLine))
            {
                return string.Empty;
            }
            // Any AppName value containing ULTRA in any letter case gives "ULTRA" and every other
            // value gives "LITE", e.g. "AppName=Demo Ultra Server" gives "ULTRA".
            return versionLine.Substring(versionLine.IndexOf("=", StringComparison.Ordinal) + 1).ToUpperInvariant().Contains(UltraNameUpperCase) ? UltraNameUpperCase : LiteNameUpperCase;
        }
        #endregion
    }
}
