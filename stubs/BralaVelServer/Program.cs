// Stands in for the company's web service (secure.bralavel.com v2): an in-memory store loaded from a seed file.
using System.Text.Json;
using BralaVel.secure.bralavel.com.v2;

// Serves the app's web calls from memory, loaded from a seed JSON file. The file comes from the
// "seed" setting, else a default path, else the copy beside the program. All state sits behind one
// lock. Login matches the API key, the email (case-insensitive) and the password, then issues a
// new GUID session key that every other call must present. Sync returns the account's lists, with
// unfinished job instances only and start times shifted by the account's UTC offset. Uploads store
// or update items by GUID and return the accepted ids. Nothing is written back to the seed file.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var seedPath = builder.Configuration["seed"] ?? Path.Combine("stubs", "BralaVelServer", "seed.json");
if (!File.Exists(seedPath) && builder.Configuration["seed"] == null)
	seedPath = Path.Combine(AppContext.BaseDirectory, "seed.json");
var web = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), web);
Console.WriteLine("seed: " + Path.GetFullPath(seedPath) + " (" + seed.Accounts.Count + " accounts)");

var sessions = new Dictionary<Guid, (SeedAccount Account, SeedUser User)>();
var gate = new object();

IResult Refuse(string message, int status = 400) => Results.Json(new ServiceError { Message = message }, statusCode: status);

// Answers for the account and user of a key issued at login; refuses an unknown key.
IResult Authorized(Guid key, Func<SeedAccount, SeedUser, IResult> answer)
{
	lock (gate)
		return sessions.TryGetValue(key, out var s) ? answer(s.Account, s.User) : Refuse("Authentication key not valid", 401);
}

IResult Upload<T>(Upload<T> request, string kind, Func<SeedAccount, SeedUser, T, (string Id, string Shown)> store) =>
	Authorized(request.AuthenticationKey, (account, user) =>
	{
		var taken = (request.Items ?? new List<T>()).Select(item => store(account, user, item)).ToList();
		Console.WriteLine("upload: " + kind + " " + taken.Count + (taken.Count > 0 ? " " : "") + string.Join(" ", taken.Select(a => a.Shown)));
		return Results.Json(new UploadResult { Accepted = taken.Select(a => a.Id).ToList() });
	});

app.MapPost("/authenticate", (AuthenticateRequest request) =>
{
	lock (gate)
	{
		if (request.ApiKey != seed.ApiKey)
			return Refuse("Application key not valid", 403);
		if (string.IsNullOrWhiteSpace(request.Email))
			return Refuse("Parameter [userEmailId] cannot be empty");
		var found = seed.Accounts.SelectMany(a => a.Users.Select(u => (Account: a, User: u)))
			.FirstOrDefault(a => string.Equals(a.User.Email, request.Email.Trim(), StringComparison.OrdinalIgnoreCase));
		if (found.User == null)
			return Results.Json(new AuthenticateResult { AuthenticationKey = Guid.Empty });
		if (found.User.Password != request.Password)
			return Refuse("User password not valid", 401);
		var key = Guid.NewGuid();
		sessions[key] = found;
		return Results.Json(new AuthenticateResult { AuthenticationKey = key });
	}
});

app.MapPost("/sync/down", (SyncDownRequest request) => Authorized(request.AuthenticationKey, (account, user) =>
{
	Console.WriteLine("sync: " + user.Email);
	var offset = TimeSpan.FromMinutes(account.UtcOffsetMinutes);
	return Results.Json(new SyncDownResult
	{
		AccountGUID = account.Guid,
		UserGUID = user.Guid,
		UtcOffsetMinutes = account.UtcOffsetMinutes,
		ServerUtcNow = DateTime.UtcNow,
		UserEnforceGps = user.EnforceGps,
		Settings = account.Settings,
		Permissions = user.Permissions.Select(p => new PermissionInfo
		{
			Flag = p.Flag,
			Permission = Enum.Parse<PermissionFlag>(p.Permission),
			ActiveFromUtc = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)
		}).ToList(),
		Employees = account.Employees.Select(e => new EmployeeInfo { GUID = e.Guid, FirstName = e.FirstName, LastName = e.LastName }).ToList(),
		ActivityCodes = account.ActivityCodes.Select(c => new ActivityCodeInfo { GUID = c.Guid, Name = c.Name }).ToList(),
		HashTags = account.HashTags.Select(h => new HashTagInfo { GUID = h.Guid, Tag = h.Tag }).ToList(),
		JobCards = account.JobCards.Select(j => new JobContextPublicInfo { GUID = j.Guid, Name = j.Name, Description = j.Description }).ToList(),
		JobInstances = account.JobInstances.Where(j => j.FinishUtc == null).Select(j => new JobInstancePublicInfo
		{
			GUID = j.Guid,
			JobContextGUID = j.JobCardGuid,
			Name = j.Name,
			LocalStart = DateTime.SpecifyKind(j.StartUtc.ToUniversalTime() + offset, DateTimeKind.Unspecified),
			AuthorityGUID = j.AuthorityGuid
		}).ToList()
	});
}));

app.MapPost("/upload/clockentries", (Upload<ClockEntryInfo> request) => Upload(request, "clockentries", (account, user, item) =>
{
	account.ClockEntries.RemoveAll(a => a.GUID == item.GUID);
	account.ClockEntries.Add(item);
	return (item.GUID.ToString(), item.GUID.ToString());
}));

app.MapPost("/upload/jobcards", (Upload<JobContextPublicInfo> request) => Upload(request, "jobcards", (account, user, item) =>
{
	var card = account.JobCards.FirstOrDefault(a => a.Guid == item.GUID);
	if (card == null)
		account.JobCards.Add(card = new SeedJobCard { Guid = item.GUID });
	card.Name = item.Name;
	card.Description = item.Description;
	return (item.GUID.ToString(), item.Name);
}));

app.MapPost("/upload/jobinstances", (Upload<JobInstancePublicInfo> request) => Upload(request, "jobinstances", (account, user, item) =>
{
	var offset = TimeSpan.FromMinutes(account.UtcOffsetMinutes);
	var job = account.JobInstances.FirstOrDefault(a => a.Guid == item.GUID);
	if (job == null)
		account.JobInstances.Add(job = new SeedJobInstance { Guid = item.GUID, AuthorityGuid = item.AuthorityGUID == Guid.Empty ? user.Guid : item.AuthorityGUID });
	job.JobCardGuid = item.JobContextGUID;
	job.Name = item.Name;
	job.StartUtc = DateTime.SpecifyKind(item.LocalStart - offset, DateTimeKind.Utc);
	job.FinishUtc = item.LocalFinish < item.LocalStart ? null : DateTime.SpecifyKind(item.LocalFinish - offset, DateTimeKind.Utc);
	return (item.GUID.ToString(), item.Name + (job.FinishUtc == null ? "" : " (finished)"));
}));

app.MapPost("/upload/errors", (Upload<ErrorInfo> request) => Upload(request, "errors", (account, user, item) =>
{
	account.Errors.Add(item);
	return (item.Id.ToString(), "\"" + item.Message + "\"");
}));

app.Run();

// The seed file's shape; the lists also hold what the app uploads.
class Seed
{
	public string ApiKey { get; set; }
	public List<SeedAccount> Accounts { get; set; } = new();
}

class SeedAccount
{
	public Guid Guid { get; set; }
	public int UtcOffsetMinutes { get; set; }
	public AccountSettingsInfo Settings { get; set; }
	public List<SeedUser> Users { get; set; } = new();
	public List<SeedEmployee> Employees { get; set; } = new();
	public List<SeedActivityCode> ActivityCodes { get; set; } = new();
	public List<SeedHashTag> HashTags { get; set; } = new();
	public List<SeedJobCard> JobCards { get; set; } = new();
	public List<SeedJobInstance> JobInstances { get; set; } = new();
	public List<ClockEntryInfo> ClockEntries { get; set; } = new();
	public List<ErrorInfo> Errors { get; set; } = new();
}

class SeedUser
{
	public Guid Guid { get; set; }
	public string Email { get; set; }
	public string Password { get; set; }
	public bool EnforceGps { get; set; }
	public List<SeedPermission> Permissions { get; set; } = new();
}

class SeedPermission
{
	public string Flag { get; set; }
	public string Permission { get; set; }
}

class SeedEmployee
{
	public Guid Guid { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
}

class SeedActivityCode
{
	public Guid Guid { get; set; }
	public string Name { get; set; }
}

class SeedHashTag
{
	public Guid Guid { get; set; }
	public string Tag { get; set; }
}

class SeedJobCard
{
	public Guid Guid { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
}

class SeedJobInstance
{
	public Guid Guid { get; set; }
	public Guid JobCardGuid { get; set; }
	public string Name { get; set; }
	public DateTime StartUtc { get; set; }
	public DateTime? FinishUtc { get; set; }
	public Guid AuthorityGuid { get; set; }
}
