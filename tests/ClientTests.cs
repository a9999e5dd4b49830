using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using WpfSnapClient.Settings;
using Xunit;

namespace WpfSnapClient.Tests {
    public class ClientTests {
        [Fact]
        public void EnsureAvailableUnpacksTheDefaultResources() {
            // Under Mono, LocalApplicationData follows XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", CreateTemporaryFolder());

            Resources.EnsureAvailable();

            Assert.True(File.Exists(Path.Combine(Resources.DefaultResourcesPath, "Library", "global.js")));
        }

        [Fact]
        public void ExtractToDirectoryOverwritesAndGuardsTheDestination() {
            var destination = CreateTemporaryFolder();
            File.WriteAllText(Path.Combine(destination, "a.txt"), "old");

            using(var archive = CreateArchive("a.txt")) {
                archive.ExtractToDirectory(destination, true);
            }
            Assert.Equal("a.txt", File.ReadAllText(Path.Combine(destination, "a.txt")));

            using(var archive = CreateArchive("../outside.txt")) {
                Assert.Throws<IOException>(() => archive.ExtractToDirectory(destination, true));
            }
            Assert.False(File.Exists(Path.Combine(destination, "..", "outside.txt")));
        }

        [Fact]
        public void DoCommandHandsTheCommandOnAndReturnsTheResult() {
            var bridge = new JavaScriptBridge();
            var callback = new object();
            CommandEventArgs received = null;
            bridge.CommandReceived += (sender, eventArgs) => {
                received = eventArgs;
                eventArgs.Result = "answer";
            };

            Assert.Equal("answer", bridge.DoCommand("zoomIn", "1;2", callback));
            Assert.Equal("zoomIn", received.Command);
            Assert.Equal("1;2", received.Args);
            Assert.Same(callback, received.Callback);
        }

        [Fact]
        public void PersistentSettingsOutlastTheBridge() {
            var value = DateTime.Now.Ticks.ToString();

            new JavaScriptBridge().SetPersistentSetting("client.position.top", value);

            Assert.Equal(value, new JavaScriptBridge().GetPersistentSetting("client.position.top"));
            Assert.Equal(value, new SettingsManager().GetSetting("client.position.top"));
        }

        private static string CreateTemporaryFolder() {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        // An archive holding one entry whose content is its own name
        private static ZipArchive CreateArchive(string entryName) {
            var stream = new MemoryStream();
            using(var archive = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
                using(var writer = new StreamWriter(archive.CreateEntry(entryName).Open(), Encoding.UTF8)) {
                    writer.Write(entryName);
                }
            }
            stream.Position = 0;
            return new ZipArchive(stream, ZipArchiveMode.Read);
        }
    }
}
