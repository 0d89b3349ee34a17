/*
 * Runs the installer's uninstall step as its host would, after creating the add-in registry key
 * and data folder it must remove.
 */
using System;
using System.Collections;
using System.IO;
using Cylerio.Installer2010;
using Microsoft.Win32;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Cylerio.Installer2010: the installer as its host runs it.</summary>
    public class InstallerTests
    {
        [Fact]
        public void UninstallRemovesTheAddInsRegistryKeyAndDataFolder()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cylerio", "PowerPointPublisher");
            Directory.CreateDirectory(Path.Combine(folder, "Templates"));
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\PowerPoint\Addins\Cylerio.PowerPointAddIn").Close();

            // An empty state table is enough for uninstall to find and delete both.
            new Installer1().Uninstall(new Hashtable());

            Assert.False(Directory.Exists(folder));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\PowerPoint\Addins\Cylerio.PowerPointAddIn"));
        }
    }
}
