// Stand-in for Microsoft.Web.Administration, IIS's API, which no package registry here serves: it
// reads IIS's applicationHost.config for the sites, their applications and virtual directories.
// No file means no sites. A deployment uses the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        private static readonly string ConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"System32\inetsrv\config\applicationHost.config");

        public ServerManager()
        {
            Sites = new List<Site>();
            if (!File.Exists(ConfigFile))
            {
                return;
            }
            XmlDocument config = new XmlDocument();
            config.Load(ConfigFile);
            foreach (XmlElement site in config.SelectNodes("/configuration/system.applicationHost/sites/site"))
            {
                Sites.Add(new Site(site));
            }
        }

        public List<Site> Sites { get; private set; }

        // The stand-in reads the file once and holds no handle.
        public void Dispose()
        {
        }
    }

    public class Site
    {
        internal Site(XmlElement site)
        {
            Applications = new List<Application>();
            foreach (XmlElement application in site.SelectNodes("application"))
            {
                Applications.Add(new Application(application));
            }
        }

        public List<Application> Applications { get; private set; }
    }

    public class Application
    {
        internal Application(XmlElement application)
        {
            Path = application.GetAttribute("path");
            VirtualDirectories = new List<VirtualDirectory>();
            foreach (XmlElement directory in application.SelectNodes("virtualDirectory"))
            {
                VirtualDirectories.Add(new VirtualDirectory { PhysicalPath = Environment.ExpandEnvironmentVariables(directory.GetAttribute("physicalPath")) });
            }
        }

        public string Path { get; private set; }

        public List<VirtualDirectory> VirtualDirectories { get; private set; }
    }

    public class VirtualDirectory
    {
        public string PhysicalPath { get; set; }
    }
}
