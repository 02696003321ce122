// Stand-in for the platform's server: `dotnet run --project stubs/PlatformServer -- --urls http://127.0.0.1:5080`
// (add `--profiler-package DIR` to offer a profiler package). Tests host it in-process through PlatformServer.Create.
PlatformServer.Create(args).Run();
