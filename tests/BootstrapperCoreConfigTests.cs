/*
 * Checks that the shipped BootstrapperCore.config names this build's assembly in its
 * wix.bootstrapper/host section. It opens the file in the test base directory as a mapped exe
 * configuration and reads the host section.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Octane.Utils;
using Xunit;

namespace Octane.Tests {
    public class BootstrapperCoreConfigTests {
        [Fact]
        public void HostSectionNamesTheBuiltAssembly() {
            // The assemblies are shadow-copied, so the shipped file is found through the base
            // directory.
            var map = new ExeConfigurationFileMap {
                ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperCore.config")
            };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var host = (HostSection)config.GetSection("wix.bootstrapper/host");

            // Hresult serves only to reach the built assembly's name.
            Assert.Equal(typeof(Hresult).Assembly.GetName().Name, host.AssemblyName);
        }
    }
}
