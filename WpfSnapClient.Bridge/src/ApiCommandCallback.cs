/*
 * Adapts a native command-callback struct to the managed interface, passing command and arguments
 * through and returning the native function's string.
 */
using System.Runtime.InteropServices;

internal class ApiCommandCallback : WpfSnapClient.IApiCommandCallback
{
	unsafe IApiCommandCallback* _callback;


	public unsafe ApiCommandCallback(IApiCommandCallback* callback)
	{
		_callback = callback;
	}

	public unsafe string Callback(string command, string args)
	{
		return Marshal.GetDelegateForFunctionPointer<ApiCommandCallbackFunction>(_callback->Callback)(command, args);
	}
}
