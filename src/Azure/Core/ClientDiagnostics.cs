// Part of the shared source that generated Azure clients carry: ClientDiagnostics as the API client calls it.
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
