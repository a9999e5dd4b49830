/*
 * Casts the raw pointer and returns the Api produced by a module-level call.
 */
using WpfSnapClient;

internal class ApiHelper
{
    public static unsafe WpfSnapClient.Api ToManagedApi(void* api)
    {
        return global::Module1.ms((bv*)api);
    }
}
