// Stand-in for ClientDiagnostics of Azure's generated-client shared source: only what the API client calls.
namespace Azure.Core.Pipeline
{
    internal class ClientDiagnostics
    {
        public ClientDiagnostics(ClientOptions options)
        {
        }

        public RequestFailedException CreateRequestFailedException(Response response) => new(response);

        public ValueTask<RequestFailedException> CreateRequestFailedExceptionAsync(Response response) => new(CreateRequestFailedException(response));
    }
}
