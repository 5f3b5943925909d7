// Stands in for the Antenas web API (not reachable here): starts the replacement server.
AntenasApi.AntenasApiServer.Build(args).Run();
