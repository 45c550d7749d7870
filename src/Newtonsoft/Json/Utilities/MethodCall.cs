/*
 * Delegate that calls a member on a target with loose arguments and returns TResult.
 */
namespace Newtonsoft.Json.Utilities
{
    internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
