internal class ApiCommandCallback : WpfSnapClient.IApiCommandCallback
{
	unsafe IApiCommandCallback* _callback;


	/// <summary>
	/// Stores the command-callback pointer as given; this class never null-checks or releases it.
	/// </summary>
	public unsafe ApiCommandCallback(IApiCommandCallback* callback)
	{
		_callback = callback;
	}
}
