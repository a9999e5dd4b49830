using System;
using System.IO;
using System.Reflection;

namespace WpfSnapClient {
    /// <summary>
    /// Handles access to the local "Resources" folder, and
    /// default contents of said folder.
    /// </summary>
    public class Resources {
        /// <summary>
        /// The current application name (or product code)
        /// </summary>
        public const string ApplicationName = "Contoso Client";

        /// <summary>
        /// The local path where we expect resources to be shared from. Created if it doesn't exist
        /// </summary>
        public static string Path {
            get {
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationName + "\\Resources");
            }
        }

        /// <summary>
        /// The local path to the default resources folder for this version. Created if it doesn't exist
        /// </summary>
        public static string DefaultResourcesPath {
            get {
                return System.IO.Path.Combine(Path, "Default\\V1.0");
            }
        }


        /// <summary>
        /// The local path to the branding icon for the systray and documents
        /// </summary>
        public static string BrandingIconPath {
            get {
                return System.IO.Path.Combine(Path, "Branding\\Icons\\icon_std32x32_default_0.ico");
            }
        }

        /// <summary>
        /// If we haven't already unpacked our resources, do so, otherwise do nothing
        /// </summary>
        internal static void EnsureAvailable() {
            // Only the folder's existence is checked, so a folder left in place is never
            // re-extracted or updated.
            if (!Directory.Exists(DefaultResourcesPath)) {
                Directory.CreateDirectory(DefaultResourcesPath);

                // The zip is looked up beside the executing assembly, not in the current working
                // directory.
                var bundledZip = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DefaultResources.zip");
                try {
                    System.IO.Compression.ZipFile.ExtractToDirectory(bundledZip, DefaultResourcesPath);
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    // Removing the folder after a failed extraction means the next call finds no
                    // folder and retries. A leftover empty folder would block every later attempt.
                    Directory.Delete(DefaultResourcesPath, true);
                }
            }
        }

      
    }
}
