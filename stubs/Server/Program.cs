// Stands in for the workflow server and the sign-in service: `dotnet run --project stubs/Server` serves them on http://127.0.0.1:5080.
await Server.ServerApp.Create(args).RunAsync();
