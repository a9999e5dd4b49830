/*
 * Adapts a native callback struct pointer to the managed callback interface.
 */
using System.Runtime.InteropServices;

internal class ApiCallback : WpfSnapClient.IApiCallback
{
	unsafe IApiCallback* _callback;


	public unsafe ApiCallback(IApiCallback* callback)
	{
		_callback = callback;
	}

	public unsafe void Callback()
	{
		// Each call builds a delegate from the struct's stored function pointer and invokes it.
		Marshal.GetDelegateForFunctionPointer<ApiCallbackFunction>(_callback->Callback)();
	}
}
