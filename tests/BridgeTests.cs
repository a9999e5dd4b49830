using System.Runtime.InteropServices;
using Xunit;

namespace WpfSnapClient.Tests {
    public class BridgeTests {
        [Fact]
        public unsafe void ApiCallbackReachesTheHost() {
            var calls = 0;
            ApiCallbackFunction hostFunction = () => calls++;
            var native = new global::IApiCallback { Callback = Marshal.GetFunctionPointerForDelegate(hostFunction) };

            new ApiCallback(&native).Callback();

            Assert.Equal(1, calls);
        }

        [Fact]
        public unsafe void ApiCommandCallbackReturnsTheHostsAnswer() {
            ApiCommandCallbackFunction hostFunction = (command, args) => command + "|" + args;
            var native = new global::IApiCommandCallback { Callback = Marshal.GetFunctionPointerForDelegate(hostFunction) };

            Assert.Equal("shouldBlockUrl|http://example.com", new ApiCommandCallback(&native).Callback("shouldBlockUrl", "http://example.com"));
        }
    }
}
