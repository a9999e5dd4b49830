/*
 * Adds an overwrite option to ZipArchive extraction. Without it, the framework extractor is used;
 * with it, each entry is written one by one, replacing existing files.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace WpfSnapClient
{
	public static class ZipArchiveExtensions
	{
		public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
		{
			if(!overwrite)
			{
				archive.ExtractToDirectory(destinationDirectoryName);
				return;
			}

			// Normalised with a trailing separator, so a sibling folder such as out2 cannot pass
			// the prefix check for out.
			string destinationRoot = Path.GetFullPath(Path.Combine(destinationDirectoryName, "."));
			if(!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
			{
				destinationRoot += Path.DirectorySeparatorChar;
			}

			foreach(ZipArchiveEntry file in archive.Entries)
			{
				string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryName, file.FullName));

				// An entry resolving outside the destination, such as ..\x.txt, stops extraction
				// with IOException; earlier entries stay written.
				if(!completeFileName.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase)) {
					throw new IOException("Extracting Zip entry would have resulted in a file outside the specified destination directory: " + file.FullName);
				}

				// An entry with an empty name, such as "dir/", only creates its folder.
				if(file.Name == "") {                   // Assuming Empty for Directory
					Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
					continue;
				}

				Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
				file.ExtractToFile(completeFileName, true);
			}
		}
	}
}
