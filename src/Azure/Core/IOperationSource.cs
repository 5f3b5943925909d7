/*
 * Declares how a result of type T is built from a service response, in a synchronous form and an
 * asynchronous form, each accepting a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable AZC0014 // Avoid using banned types in public API: IOperationSource is used for v12 backcompat with LROs.

namespace Azure.Core
{
    internal interface IOperationSource<T>
    {
        T CreateResult(Response response, CancellationToken cancellationToken);
        ValueTask<T> CreateResultAsync(Response response, CancellationToken cancellationToken);
    }
}
