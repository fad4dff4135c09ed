/*
 * Reads the installer metadata XML and returns the installer file names listed for a server type's
 * installation type and platform. The file is opened through the injected IFileWrapper on each
 * call and closed before returning.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Gardalor.FileSystem;
using Gardalor.Server;

namespace Configurator.ServerUpdate
{
    internal class CommonInstallerMetadataFileReader
    {
        private readonly IFileWrapper _fileWrapper;
        
        public CommonInstallerMetadataFileReader(IFileWrapper fileWrapper)
        {
            _fileWrapper = fileWrapper;
        }
        
        /// <summary>
        /// Throws FileNotFoundException if the file is absent and XmlException for content that
        /// does not parse; returns an empty list when no group matches.
        /// </summary>
        public IList<string> GetInstallerNamesForServerType(ServerType serverType)
        {
            if(!_fileWrapper.IsExist)
                throw new FileNotFoundException();

            using (var stream = _fileWrapper.CreateStreamForRead())
            {
                var xDoc = XDocument.Load(stream);
                if (xDoc.Root == null)
                    throw new XmlException("Incorrect xml data. Root element not found");

                var commonInstallerNames = new List<string>();
                foreach (var installerElem in xDoc.Root.Elements("InstallerItems"))
                {
                    // A group matches only when both attributes exactly equal the enum member
                    // names of serverType, e.g. InstallationType="Server" Platform="X64" for
                    // ServerX64Lite. A missing attribute never matches and the edition is ignored.
                    // Names from all matching groups are returned in document order.
                    if (installerElem.Attribute("InstallationType")?.Value == serverType.InstallationType.ToString()
                        && installerElem.Attribute("Platform")?.Value == serverType.Platform.ToString())
                    {
                        foreach (var item in installerElem.Elements("InstallerItem"))
                        {
                            var name = Path.Combine(item.Value);
                            commonInstallerNames.Add(name);
                        }
                    }
                }
                return commonInstallerNames;
            }
        }
    }
}
