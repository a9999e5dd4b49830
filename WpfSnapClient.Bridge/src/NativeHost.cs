using System;
using System.Runtime.InteropServices;

// Declarations of the native host's side of the bridge.

/// <summary>
/// The host's close callback: its function pointer, of the form ApiCallbackFunction.
/// </summary>
internal struct IApiCallback
{
    public IntPtr Callback;
}

/// <summary>
/// The host's command callback: its function pointer, of the form ApiCommandCallbackFunction.
/// </summary>
internal struct IApiCommandCallback
{
    public IntPtr Callback;
}

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
internal delegate void ApiCallbackFunction();

/// <summary>
/// The host answers with a string allocated by CoTaskMemAlloc, which the bridge frees.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
internal delegate string ApiCommandCallbackFunction(string command, string args);

/// <summary>
/// The native handle that holds the managed Api, as a GCHandle made into an IntPtr.
/// </summary>
internal struct bv
{
    public IntPtr ApiHandle;
}

internal static class Module1
{
    public static unsafe WpfSnapClient.Api ms(bv* handle)
    {
        return (WpfSnapClient.Api)GCHandle.FromIntPtr(handle->ApiHandle).Target;
    }
}
