#nullable disable

namespace Azure.Core
{
    // Examples of final-state-via: azure-async-operation, location, original-uri.
    // Swagger: final-state-via xms extension, legal values are known in
    // azure-asyncoperation-final-state-via.json.
    internal enum OperationFinalStateVia
    {
        /// <summary>
        /// Selects which URI the final result is read from once the operation completes.
        /// </summary>
        AzureAsyncOperation,
        Location,
        OriginalUri
    }
}
