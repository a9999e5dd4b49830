/*
 * Serves custom-scheme requests by reading an HTML-type resource out of a DLL or .scr file beside
 * the running assembly. The URL picks the library and the resource name, and the resource's bytes
 * are copied into a memory stream that CefSharp reads as the response body.
 */
using CefSharp;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace WpfSnapClient {
    public class SnapSchemeHandler : ResourceHandler {

        public SnapSchemeHandler() {
            AutoDisposeStream = true;
        }

        /// <summary>
        /// The stream is filled before Continue is called so the response body is ready; it may be
        /// null if the resource is missing.
        /// </summary>
        public override bool ProcessRequestAsync(IRequest request, ICallback callback) {
            Stream = GetResourceStream(request.Url);
            callback.Continue();
            return true;
        }

        public static Stream GetResourceStream(string resourceUrl) {
            IntPtr hResDl = Helpers.LoadLibraryEx(GetResourcePath(resourceUrl), IntPtr.Zero, Helpers.LOAD_LIBRARY_AS_DATAFILE);

            string resource = Path.GetFileName(resourceUrl);

            // The resource name is the URL's last path segment.
            IntPtr hRes = Helpers.FindResource(hResDl, resource, Helpers.RT_HTML);
            uint sizeOf = Helpers.SizeofResource(hResDl, hRes);
            IntPtr loadedRes = Helpers.LoadResource(hResDl, hRes);
            byte[] data = new byte[sizeOf];

            // The library is freed on both branches, and an unknown resource name yields null.
            if (hRes != IntPtr.Zero) {
                Marshal.Copy(loadedRes, data, 0, (Int32)sizeOf);
                Helpers.FreeLibrary(hResDl);

                return new MemoryStream(data);
            }
            else {
                Helpers.FreeLibrary(hResDl);
                return null;
            }
        }


        private static string GetResourcePath(string resourceUrl) {
            var match = Regex.Match(resourceUrl, @"://(.*?\.(scr|dll))/");
            var lib = match.Success ? match.Groups[1].Value : "SnapRes.dll";
            return Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),lib);
        }
    }

}
