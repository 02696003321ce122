// Stand-in for the platform's server (its /applicationapi routes and its processing-files server), on
// ASP.NET Core's minimal API. State lives in memory, seeded from seed.json. Billing answers unpaid: users
// hold no credits and no card unless a test's own in-process call (GiveCredits, GiveCard) gives them.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

public class PlatformUser
{
    public int id { get; set; }
    public string email { get; set; }
    public string password { get; set; }
    public string user_name { get; set; }
    public int company_id { get; set; }
    public int credits;
    public string card;
    public readonly Dictionary<string, object> useLog = new Dictionary<string, object>();
}

public class PlatformCompany
{
    public int id { get; set; }
    public string company_name { get; set; }
    public string tags { get; set; }
}

public class PlatformSeed
{
    public List<PlatformUser> users { get; set; }
    public List<PlatformCompany> companies { get; set; }
}

public class StageProfile
{
    public int company_id;
    public int location_id;
    public string location;
    public int stage_id;
    public string stage_name;
    public string csv;
}

public class PlatformAsset
{
    public int id;
    public string name;
    public bool queued;
    public readonly List<Dictionary<string, string>> processes = new List<Dictionary<string, string>>();
}

public class PlatformServer
{
    private readonly object gate = new object();
    private readonly List<PlatformUser> users;
    private readonly List<PlatformCompany> companies;
    private readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
    private readonly Dictionary<string, string> resetCodes = new Dictionary<string, string>();
    public readonly List<StageProfile> Profiles = new List<StageProfile>();
    private readonly Dictionary<string, string> jobs = new Dictionary<string, string>();
    private readonly Dictionary<int, PlatformAsset> assets = new Dictionary<int, PlatformAsset>();
    private int nextId = 100;

    public readonly List<string> SuccessReports = new List<string>();
    public string ProfilerPackage;

    public PlatformServer(string seedFile)
    {
        PlatformSeed seed = JsonSerializer.Deserialize<PlatformSeed>(File.ReadAllText(seedFile));
        users = seed.users;
        companies = seed.companies;
    }

    public WebApplication App { get; private set; }

    public string Url
    {
        get { return App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First(); }
    }

    public static WebApplication Create(string[] args)
    {
        return Start(args, false).App;
    }

    // In-process host for tests: listens on a free port of 127.0.0.1.
    public static PlatformServer StartLocal(string profilerPackage = null)
    {
        PlatformServer server = Start(new[] { "--urls", "http://127.0.0.1:0" }, true);
        server.ProfilerPackage = profilerPackage;
        return server;
    }

    private static PlatformServer Start(string[] args, bool start)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        PlatformServer server = new PlatformServer(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        server.ProfilerPackage = builder.Configuration["profiler-package"];
        server.App = builder.Build();
        server.Map(server.App);
        if (start)
        {
            server.App.StartAsync().Wait();
        }
        return server;
    }

    // Billing: only a test's own call gives credits or a card.
    public void GiveCredits(int userId, int credits)
    {
        lock (gate)
        {
            users.First(u => u.id == userId).credits += credits;
        }
    }

    public void GiveCard(int userId, string plan)
    {
        lock (gate)
        {
            users.First(u => u.id == userId).card = plan;
        }
    }

    public string ResetCode(string email)
    {
        lock (gate)
        {
            return resetCodes.TryGetValue(email.ToLowerInvariant(), out string code) ? code : null;
        }
    }

    public List<Dictionary<string, string>> Processes(int assetId)
    {
        lock (gate)
        {
            return assets[assetId].processes.ToList();
        }
    }

    public int Jobs()
    {
        lock (gate)
        {
            return jobs.Count;
        }
    }

    public bool Queued(int assetId)
    {
        lock (gate)
        {
            return assets[assetId].queued;
        }
    }

    private static IResult Detail(int status, string detail)
    {
        return Results.Json(new { detail }, statusCode: status);
    }

    private static string Field(HttpRequest request, string name)
    {
        string value = request.Query[name];
        if (value == null && request.HasFormContentType)
        {
            value = request.Form[name];
        }
        return value;
    }

    // The user that the request's token names, or null.
    private PlatformUser Authorized(HttpRequest request, string tokenField = "one_time_token")
    {
        string token = Field(request, tokenField);
        lock (gate)
        {
            return token != null && tokens.TryGetValue(token, out int id) ? users.First(u => u.id == id) : null;
        }
    }

    // The user that the request's token names, when it is the user of the route.
    private PlatformUser Authorized(HttpRequest request, int userId, string tokenField = "one_time_token")
    {
        PlatformUser user = Authorized(request, tokenField);
        return user != null && user.id == userId ? user : null;
    }

    private PlatformUser UserByEmail(string email)
    {
        return users.FirstOrDefault(u => string.Equals(u.email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    private int NewId()
    {
        lock (gate)
        {
            return nextId++;
        }
    }

    private IResult Login(string email, string password)
    {
        PlatformUser user = UserByEmail(email);
        if (user == null)
        {
            return Detail(403, "There is no user of that email address");
        }
        if (user.password != password)
        {
            return Detail(401, "Incorrect email or password");
        }
        string token = Guid.NewGuid().ToString("N");
        lock (gate)
        {
            tokens[token] = user.id;
        }
        return Results.Json(user.id + "-" + token);
    }

    // clickOnSubmit escapes both values before the form encodes them again.
    private async Task<IResult> FormLogin(HttpRequest request)
    {
        IFormCollection form = await request.ReadFormAsync();
        return Login(WebUtility.UrlDecode(form["email"]), WebUtility.UrlDecode(form["password"]));
    }

    private string ChangePassword(string email, string code, string newPassword)
    {
        PlatformUser user = UserByEmail(email);
        if (user == null)
        {
            return "There is no user of that email address";
        }
        lock (gate)
        {
            bool codeGood = resetCodes.TryGetValue(user.email.ToLowerInvariant(), out string mailed) && string.Equals(mailed, code, StringComparison.OrdinalIgnoreCase);
            bool tokenGood = code != null && tokens.TryGetValue(code, out int id) && id == user.id;
            if (!codeGood && !tokenGood)
            {
                return "One Time Key is Incorrect";
            }
            user.password = newPassword;
            resetCodes.Remove(user.email.ToLowerInvariant());
        }
        return "Your password has been changed";
    }

    private static string Version(string package)
    {
        return Path.GetFileName(package.TrimEnd('/')).Split('_').Last();
    }

    private static bool OlderThan(string client, string package)
    {
        return !double.TryParse(client, out double c) || !double.TryParse(package, out double p) || c < p;
    }

    // Each frame (data row) of an Unreal CSV profile: its FrameTime, GameThreadTime and GPUTime.
    public static List<Dictionary<string, Dictionary<string, string>>> Combine(string csv)
    {
        string[] lines = csv.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
        string[] header = lines[0].Split(',');
        Dictionary<string, Dictionary<string, string>> frames = new Dictionary<string, Dictionary<string, string>>();
        foreach (string line in lines.Skip(1))
        {
            string[] cells = line.Split(',');
            if (line == lines[0] || cells[0].StartsWith("[") || cells.Length != header.Length)
            {
                break;
            }
            Dictionary<string, string> stats = new Dictionary<string, string>();
            foreach (string column in new[] { "FrameTime", "GameThreadTime", "GPUTime" })
            {
                int index = Array.IndexOf(header, column);
                if (index >= 0)
                {
                    stats[column] = cells[index];
                }
            }
            frames[frames.Count.ToString()] = stats;
        }
        return new List<Dictionary<string, Dictionary<string, string>>> { frames };
    }

    private static async Task<string> ReadFile(IFormFile file)
    {
        using StreamReader reader = new StreamReader(file.OpenReadStream());
        return await reader.ReadToEndAsync();
    }

    private void Map(WebApplication app)
    {
        RouteGroupBuilder v1 = app.MapGroup("/applicationapi/v1");
        RouteGroupBuilder api = app.MapGroup("/applicationapi");

        // Sign-in: ApiSystem.SomeoneClickedApiCall, LoginTesting, UserPuttingNewPayments, CallLogin; ApiCallSystem.
        v1.MapPost("/login/", FormLogin);
        v1.MapPost("/web/login", FormLogin);

        // Password reset: ApiSystem.PasswordResetApiCallClicked, FinishForgotPasswordResetClicked, PasswordResetClicked; ResetPasswordManager.
        v1.MapPost("/workflows/reset_password/", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            PlatformUser user = UserByEmail(form["email"]);
            if (user == null)
            {
                return Results.Text("null");
            }
            string code = Convert.ToHexString(Guid.NewGuid().ToByteArray()).Substring(0, 8).ToLowerInvariant();
            lock (gate)
            {
                resetCodes[user.email.ToLowerInvariant()] = code;
            }
            Console.WriteLine("Mail to " + user.email + ": your one-time code is " + code);
            return Results.Json("A one-time code was sent to " + user.email);
        });
        v1.MapPost("/workflows/reset_password_finalize/", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            return Results.Json(ChangePassword(form["email"], form["one_time_code"], form["password"]));
        });
        v1.MapGet("/change_password/", (string email, string one_time_code, string new_password) => Results.Json(ChangePassword(email, one_time_code, new_password)));

        // Credits and billing: ApiSystem.GetUserCredits (CreditsUpdater), ChargeUser, UserCreditCardCheck, UserGetCreditCardInfo.
        v1.MapGet("/apps/users/{u:int}/credits", (int u, HttpRequest request) =>
        {
            PlatformUser user = Authorized(request, u);
            if (user == null)
            {
                return Detail(401, "Invalid token");
            }
            lock (gate)
            {
                return Results.Json(new { CurrentCredits = user.credits, UseLog = user.useLog });
            }
        });
        v1.MapPost("/users/{u:int}/process_user_workflow", (int u, HttpRequest request, string project_name, string process_name, int process_cost) =>
        {
            PlatformUser user = Authorized(request, u);
            if (user == null)
            {
                return Detail(401, "Invalid token");
            }
            lock (gate)
            {
                if (user.credits < process_cost)
                {
                    return Detail(402, "Insufficient Credits");
                }
                user.credits -= process_cost;
                user.useLog[DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff")] = new { ProjectName = project_name, ProcessEnded = DateTime.UtcNow.ToString("yyyy-MM-dd"), ProcessFlow = new[] { process_name } };
            }
            return Results.Json(new { detail = "Credits deducted", process_cost });
        });
        v1.MapGet("/users/{u:int}/payments", (int u, HttpRequest request) =>
        {
            PlatformUser user = Authorized(request, u, "token");
            if (user == null)
            {
                return Detail(401, "Invalid token");
            }
            return user.card == null ? Detail(403, "No payment method on file.") : Results.Json(new { brand = "card", plan = user.card });
        });
        api.MapGet("/users/{u:int}/company/{c:int}/subscription", (int u, int c, HttpRequest request) =>
        {
            PlatformUser user = Authorized(request, u);
            if (user == null)
            {
                return Detail(401, "Invalid token");
            }
            if (user.card == null)
            {
                return Detail(403, "No payment method on file.");
            }
            return Results.Json(new { type = user.card, data = JsonSerializer.Serialize(new { brand = "card", last4 = "0000" }) });
        });

        // Company and user: ApiSystem.GetCompanyCoroutine, GetCompanyName, GetUserName.
        api.MapGet("/users/{u:int}/company", (int u, HttpRequest request) =>
        {
            PlatformUser user = Authorized(request, u);
            return user == null ? Detail(401, "Invalid token") : Results.Json(companies.Where(c => c.id == user.company_id));
        });
        api.MapGet("/users/{u:int}/company/{c:int}", (int u, int c, HttpRequest request) =>
        {
            PlatformUser user = Authorized(request, u);
            return user == null ? Detail(401, "Invalid token") : Results.Json(companies.First(x => x.id == c));
        });
        v1.MapGet("/users/{u:int}", (int u, HttpRequest request) =>
        {
            PlatformUser user = Authorized(request, u);
            return user == null ? Detail(401, "Invalid token") : Results.Json(new { user.user_name });
        });

        // The profiler package: ApiSystem.DownloadProfiler and DownloadAssets.
        RouteGroupBuilder profiler = v1.MapGroup("/apps/unreal-engine-profiler");
        profiler.MapGet("/permissions", (HttpRequest request, string version) =>
        {
            PlatformUser user = Authorized(request);
            if (user == null || user.id.ToString() != Field(request, "user_id"))
            {
                return Results.Text("User Does Not Have Permission to receive Info.");
            }
            return Results.Text(ProfilerPackage != null && OlderThan(version, Version(ProfilerPackage)) ? "YES" : "NO");
        });
        profiler.MapGet("/package", (HttpRequest request) =>
        {
            if (Authorized(request) == null)
            {
                return Detail(401, "Invalid token");
            }
            return ProfilerPackage == null ? Detail(404, "No package to offer") : Results.Json(Path.GetFileName(ProfilerPackage.TrimEnd('/')) + ".zip");
        });
        profiler.MapGet("/download/{file}", (string file, HttpRequest request) =>
        {
            if (Authorized(request) == null)
            {
                return Detail(401, "Invalid token");
            }
            if (ProfilerPackage == null || file != Path.GetFileName(ProfilerPackage.TrimEnd('/')) + ".zip")
            {
                return Detail(404, "No such package");
            }
            MemoryStream zip = new MemoryStream();
            ZipFile.CreateFromDirectory(ProfilerPackage, zip, CompressionLevel.Fastest, true);
            return Results.File(zip.ToArray(), "application/zip", file);
        });

        // Stage profiles: UploadScreen through ApiSystem.UploadProfileCoRotuneAsync, ApiSystem.UploadProfiler; GetAllTheProfilesAvalable.
        profiler.MapPost("/upload", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            PlatformUser user = Authorized(request);
            if (user == null)
            {
                return Detail(401, "Invalid token");
            }
            IFormFile file = form.Files["thisFile"];
            if (file == null)
            {
                return Detail(422, "thisFile is missing");
            }
            string csv = await ReadFile(file);
            string location = Field(request, "location");
            lock (gate)
            {
                StageProfile same = Profiles.FirstOrDefault(p => p.company_id == user.company_id && p.location == location);
                StageProfile profile = new StageProfile { company_id = user.company_id, location = location, location_id = same?.location_id ?? nextId++, stage_id = nextId++, stage_name = Field(request, "stageName"), csv = csv };
                Profiles.Add(profile);
                return Results.Json(new { detail = "Profile uploaded", profile.location_id, profile.stage_id });
            }
        });
        profiler.MapGet("/profiles", (HttpRequest request) =>
        {
            PlatformUser user = Authorized(request);
            if (user == null)
            {
                return Detail(401, "Invalid token");
            }
            lock (gate)
            {
                string company = companies.First(c => c.id == user.company_id).company_name;
                return Results.Json(Profiles.Where(p => p.company_id == user.company_id).Select(p => new { p.company_id, company_name = company, p.location_id, p.location, p.stage_id, p.stage_name }));
            }
        });

        // Processing: OptimizationOutputDoNext.UploadData and DownloadData.
        profiler.MapPost("/process", async (HttpRequest request, int companyID, int locationID, int stageID) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            if (Authorized(request) == null)
            {
                return Detail(401, "Invalid token");
            }
            IFormFile client = form.Files["client_project"];
            if (client == null || form.Files["unreal_project"] == null)
            {
                return Detail(422, "unreal_project and client_project are needed");
            }
            lock (gate)
            {
                if (!Profiles.Any(p => p.company_id == companyID && p.location_id == locationID && p.stage_id == stageID))
                {
                    return Detail(404, "No such stage profile");
                }
            }
            string job = NewId().ToString();
            string csv = await ReadFile(client);
            lock (gate)
            {
                jobs[job] = csv;
            }
            return Results.Json(new { endpoint = job });
        });
        profiler.MapGet("/users/{u:int}/location/{job}", (int u, string job, HttpRequest request) =>
        {
            PlatformUser user = Authorized(request, u);
            if (user == null)
            {
                return Detail(401, "Invalid token");
            }
            lock (gate)
            {
                return jobs.TryGetValue(job, out string csv) ? Results.Json(Combine(csv)) : Detail(404, "No such job");
            }
        });

        // Optimisation: ApiSystem.MakeProjectAPICalls, ProcessProjectCoRoutine, CheckProjectProgressCoroutine, ProjectSuccessClick.
        RouteGroupBuilder company = api.MapGroup("/users/{u:int}/company/{c:int}");
        company.AddEndpointFilter(async (context, next) => Authorized(context.HttpContext.Request) == null ? Detail(401, "Invalid token") : await next(context));
        company.MapPost("/products", () => Results.Json(NewId()));
        company.MapPost("/products/{p:int}/projects", () => Results.Json(NewId()));
        company.MapPost("/products/{p:int}/projects/{pr:int}/assets", (string asset_name) =>
        {
            PlatformAsset asset = new PlatformAsset { id = NewId(), name = asset_name };
            lock (gate)
            {
                assets[asset.id] = asset;
            }
            return Results.Json(asset.id);
        });
        company.MapPost("/products/{p:int}/projects/{pr:int}/assets/{a:int}/lods", () => Results.Json(new { lod_info_id = NewId(), lod_data_id = NewId(), upload_info_id = NewId() }));
        Func<int, HttpRequest, IResult> keepProcess = (a, request) =>
        {
            lock (gate)
            {
                if (!assets.TryGetValue(a, out PlatformAsset asset))
                {
                    return Detail(404, "No such asset");
                }
                asset.processes.Add(request.Query.Where(q => q.Key != "one_time_token").ToDictionary(q => q.Key, q => q.Value.ToString()));
            }
            return Results.Json(new { detail = "Process kept" });
        };
        company.MapPost("/products/{p:int}/projects/{pr:int}/assets/{a:int}/lods/{l:int}/Processes", (int a, HttpRequest request) => keepProcess(a, request));
        company.MapPost("/products/{p:int}/projects/{pr:int}/assets/{a:int}/lods/{l:int}/Texture", (int a, HttpRequest request) => keepProcess(a, request));
        company.MapPost("/products/{p:int}/projects/{pr:int}/assets/{a:int}/", (int p, int pr, int a) =>
        {
            lock (gate)
            {
                if (!assets.TryGetValue(a, out PlatformAsset asset))
                {
                    return Detail(404, "No such asset");
                }
                asset.queued = true;
                return Results.Json(new { state = "queued", asset_id = asset.id, asset_name = asset.name, product_id = p, project_id = pr });
            }
        });
        company.MapGet("/products/{p:int}/projects/{pr:int}/assets/{a:int}", (int a) =>
        {
            lock (gate)
            {
                if (!assets.TryGetValue(a, out PlatformAsset asset))
                {
                    return Detail(404, "No such asset");
                }
                return Results.Json(new { status = asset.processes.Any(p => p.ContainsKey("return_mesh_type")) ? "Return" : "Processing" });
            }
        });
        v1.MapPost("/apps/users/{u:int}/company/{c:int}/success", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            if (Authorized(request) == null)
            {
                return Detail(401, "Invalid token");
            }
            string report = form.Files["jsonData"] == null ? "" : await ReadFile(form.Files["jsonData"]);
            lock (gate)
            {
                SuccessReports.Add(report);
            }
            return Results.Json(new { detail = "Success kept" });
        });

        // Processing files (ApiSystem.DownloadAsset): DONE lists an asset's finished files; its file is the kept process list.
        app.MapGet("/processingFiles/ftp/{company}/{product}/{project}/{asset}/{lod}/DONE", (string asset) =>
        {
            return Results.Text(asset.Split('_').Last() + "_processes.json");
        });
        app.MapGet("/processingFiles/ftp/{company}/{product}/{project}/{asset}/{lod}/DONE/{file}", (string asset, string file) =>
        {
            lock (gate)
            {
                int id = int.Parse(asset.Split('_').Last());
                return file == id + "_processes.json" && assets.ContainsKey(id) ? Results.Json(assets[id].processes) : Detail(404, "No such file");
            }
        });
    }
}
