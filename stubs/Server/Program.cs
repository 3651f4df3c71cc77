// Stand-in for the app's game server and sign-in service: config, sign-in, profile, home, events, answers, results, realtime channel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Plugin.XamarinFileEncryptorDecryptor;

ServerApp.Build(args).Run();

public static class ServerApp
{
    public static WebApplication Build(string[] args)
    {
        var dir = Path.GetDirectoryName(typeof(ServerApp).Assembly.Location);
        string Arg(string name, string def) => Array.IndexOf(args, name) is var i && i >= 0 && i + 1 < args.Length ? args[i + 1] : def;
        var jo = new JsonSerializerOptions(JsonSerializerDefaults.Web) { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "data.json")), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
        var events = data["events"].Deserialize<List<Ev>>(jo);
        var t0 = DateTime.UtcNow;
        foreach (var e in events)
        {
            var i = events.IndexOf(e);
            e.RegisterTime = t0.AddSeconds(i == 0 ? double.Parse(Arg("--register-in", e.RegisterIn.ToString())) : e.RegisterIn);
            e.StartTime = t0.AddSeconds(i == 0 ? double.Parse(Arg("--start-in", e.StartIn.ToString())) : e.StartIn);
        }
        var version = Arg("--version", "1.0.0");
        var maintenance = int.Parse(Arg("--maintenance", "0"));
        var gate = new object();
        var users = new List<User>();
        var tokens = new Dictionary<string, (User U, DateTime Exp)>();
        var regs = new List<(Ev E, User U, DateTime At)>();
        var answers = new List<Ans>();
        var taps = new Dictionary<string, int>();
        var chans = new Dictionary<string, Chan>();

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = dir });
        if (Arg("--urls", null) == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.IncludeFields = true;
            o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        });
        var app = builder.Build();

        string Rand() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        string Hash(string pw) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(pw ?? "")));
        object Res(string msg) => new { succeeded = msg == null, messages = msg == null ? new string[0] : new[] { msg } };
        object EvOut(Ev e) => new { id = e.Id, registerTime = e.RegisterTime, startTime = e.StartTime, adDuration = e.AdDuration };
        Ev Next() => events.Where(e => !e.Started).OrderBy(e => e.StartTime).FirstOrDefault();
        User U(HttpContext c) => (User)c.Items["user"];
        bool IsReg(Ev e, User u) => regs.Any(r => r.E == e && r.U == u);
        Chan Ch(string name) => chans.TryGetValue(name, out var ch) ? ch : chans[name] = new Chan();
        void Publish(string channel, JsonNode msg)
        {
            lock (gate)
            {
                var ch = Ch(channel);
                ch.Messages.Add(msg);
                ch.Signal.TrySetResult();
                ch.Signal = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }
        void Start(Ev e)
        {
            lock (gate)
            {
                if (e.Started)
                    return;
                e.Started = true;
                Publish("expand.event", new JsonObject { ["hash"] = e.Hash, ["question"] = e.Question, ["options"] = e.Options.ToJsonString(jo) });
            }
        }
        List<(Ans A, int Pos, object Row)> Scores(Ev e)
        {
            var right = answers.Where(a => a.Kind == "game" && a.Ev == e && string.Equals(a.Answer?.Trim(), e.Brand, StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => a.AnswerDuration).ThenBy(a => a.At).ToList();
            return right.Select((a, i) => (a, i + 1, (object)new
            {
                position = i + 1,
                name = $"{a.User.Profile.FullName} {a.User.Profile.SurName}".Trim(),
                duration = TimeSpan.FromMilliseconds(a.AnswerDuration).ToString("c"),
                randValue = i < e.Prizes.Length ? e.Prizes[i] : 0
            })).ToList();
        }

        app.MapGet("/api/config.json", (HttpRequest r) => new
        {
            settings = new { version, maintenance },
            endpoints = new { login = $"{r.Scheme}://{r.Host}/identity/", api = $"{r.Scheme}://{r.Host}/api/" },
            lookups = data["lookups"]
        });
        app.MapPost("/identity/connect/token", async (HttpRequest r) =>
        {
            var f = await r.ReadFormAsync();
            if (f["grant_type"] != "password")
                return Results.BadRequest(new { error = "unsupported_grant_type", error_description = "Only the password grant is supported" });
            lock (gate)
            {
                var u = users.FirstOrDefault(x => x.Phone == f["username"].ToString().Trim() && x.PasswordHash == Hash(f["password"]));
                if (u == null)
                    return Results.BadRequest(new { error = "invalid_grant", error_description = "Invalid phone number or password" });
                var token = Rand();
                tokens[token] = (u, DateTime.UtcNow.AddHours(24));
                return Results.Ok(new { access_token = token, token_type = "Bearer", expires_in = 86400, refresh_token = Rand(), user_id = u.Profile.UserId });
            }
        });
        app.MapPost("/api/profile/register", (Reg q) =>
        {
            if (string.IsNullOrWhiteSpace(q.PhoneNumber) || string.IsNullOrEmpty(q.Password))
                return Res("A phone number and a password are required");
            lock (gate)
            {
                if (users.Any(x => x.Phone == q.PhoneNumber.Trim()))
                    return Res("This phone number is already registered");
                var p = new Profile { UserId = Guid.NewGuid().ToString(), FullName = q.FirstName, SurName = q.LastName, Mobile = q.PhoneNumber.Trim() };
                users.Add(new User { Phone = p.Mobile, PasswordHash = Hash(q.Password), Profile = p });
                return Res(null);
            }
        });
        app.MapPost("/api/events/next/start", () =>
        {
            var e = Next();
            if (e == null)
                return Results.NotFound();
            e.StartTime = DateTime.UtcNow;
            e.RegisterTime = e.RegisterTime < e.StartTime ? e.RegisterTime : e.StartTime;
            Start(e);
            return Results.Ok(EvOut(e));
        });

        var api = app.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
        {
            var h = ctx.HttpContext.Request.Headers.Authorization.ToString();
            lock (gate)
            {
                if (!h.StartsWith("Bearer ") || !tokens.TryGetValue(h.Substring(7).Trim(), out var t) || t.Exp < DateTime.UtcNow)
                    return Results.Unauthorized();
                ctx.HttpContext.Items["user"] = t.U;
            }
            return await next(ctx);
        });
        api.MapGet("/profile/{userId}", (string userId, HttpContext c) => userId == U(c).Profile.UserId ? Results.Ok(U(c).Profile) : Results.StatusCode(403));
        api.MapPut("/profile", (Profile p, HttpContext c) =>
        {
            var u = U(c);
            p.UserId = u.Profile.UserId;
            p.Mobile = u.Phone;
            lock (gate)
                u.Profile = p;
            return p;
        });
        api.MapGet("/home/notices", () => data["notices"]);
        api.MapGet("/home/headers", () => data["headers"]);
        api.MapPost("/home/notices/{id}/track", (string id) =>
        {
            if (!data["notices"].AsArray().Any(n => n["id"].ToString() == id))
                return Results.NotFound();
            lock (gate)
                return Results.Ok(new { id, count = taps[id] = taps.GetValueOrDefault(id) + 1 });
        });
        api.MapGet("/events/next", () => Next() is Ev e ? Results.Ok(EvOut(e)) : Results.NotFound());
        api.MapPost("/events/next/register", (HttpContext c) =>
        {
            lock (gate)
            {
                var e = Next();
                var now = DateTime.UtcNow;
                if (e == null || now >= e.StartTime)
                    return Res("Registration for this event has closed");
                if (now < e.RegisterTime)
                    return Res("Registration has not opened yet");
                if (IsReg(e, U(c)))
                    return Res("You are already registered for this event");
                regs.Add((e, U(c), now));
                return new { succeeded = true, messages = new string[0], data = EvOut(e) };
            }
        });
        api.MapGet("/events/{id}/{kind}", (string id, string kind, HttpContext c) =>
        {
            var e = events.FirstOrDefault(x => x.Id == id);
            if (e == null || kind != "clip" && kind != "ad")
                return Results.NotFound();
            lock (gate)
                if (!IsReg(e, U(c)))
                    return Results.StatusCode(403);
            var plain = File.ReadAllBytes(Path.Combine(dir, kind == "clip" ? e.Clip : e.Ad));
            return Results.File(XamEncDec.EncryptFile(plain, e.Hash), "application/octet-stream", $"{kind}.enc");
        });
        api.MapPost("/answers/{kind}", (string kind, Ans a, HttpContext c) =>
        {
            var u = U(c);
            if (kind != "game" && kind != "ad")
                return Results.NotFound();
            if (a.UserId != u.Profile.UserId)
                return Results.StatusCode(403);
            lock (gate)
            {
                var e = events.FirstOrDefault(x => x.Id == a.EventId);
                if (e == null || !IsReg(e, u))
                    return Results.Ok(Res("You are not registered for this event"));
                if (!answers.Any(x => x.Kind == kind && x.Ev == e && x.User == u))
                    answers.Add(new Ans { Answer = a.Answer, AnswerDuration = a.AnswerDuration, Kind = kind, Ev = e, User = u, At = DateTime.UtcNow });
                return Results.Ok(Res(null));
            }
        });
        api.MapGet("/results", (HttpContext c) =>
        {
            lock (gate)
            {
                var e = events.Where(x => x.Started).OrderBy(x => x.StartTime).LastOrDefault();
                if (e == null)
                    return Results.Ok(new { eventId = (string)null, scores = Array.Empty<object>() });
                var scores = Scores(e);
                var ad = answers.FirstOrDefault(a => a.Kind == "ad" && a.Ev == e && a.User == U(c));
                return Results.Ok(new
                {
                    eventId = e.Id,
                    scores = scores.Select(s => s.Row),
                    you = scores.FirstOrDefault(s => s.A.User == U(c)).Row,
                    airtime = ad == null ? null : new { hooray = string.Equals(ad.Answer?.Trim(), e.RightOption, StringComparison.OrdinalIgnoreCase) }
                });
            }
        });
        api.MapGet("/notifications", (HttpContext c) =>
        {
            var tpl = data["notifications"];
            object Note(string key, DateTime date, Ev e, int pos = 0) => new
            {
                title = tpl[key]["title"].ToString(),
                message = tpl[key]["message"].ToString().Replace("{start}", e.StartTime.ToString("u")).Replace("{brand}", e.Brand)
                    .Replace("{position}", pos.ToString()).Replace("{prize}", pos > 0 && pos <= e.Prizes.Length ? e.Prizes[pos - 1].ToString() : "0"),
                date
            };
            lock (gate)
            {
                var list = regs.Where(r => r.U == U(c)).Select(r => (r.At, Note("registered", r.At, r.E))).ToList();
                foreach (var a in answers.Where(a => a.Kind == "game" && a.User == U(c) && a.Ev.Started))
                {
                    var pos = Scores(a.Ev).FirstOrDefault(s => s.A == a).Pos;
                    list.Add((a.Ev.StartTime, Note(pos > 0 ? "won" : "played", a.Ev.StartTime, a.Ev, pos)));
                }
                return list.OrderByDescending(n => n.Item1).Select(n => n.Item2).ToList();
            }
        });

        app.MapGet("/realtime/subscribe/{channel}", async (string channel, int? since, HttpContext c) =>
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(c.RequestAborted, app.Lifetime.ApplicationStopping);
            var deadline = Task.Delay(TimeSpan.FromSeconds(20), cts.Token);
            while (true)
            {
                Task wake;
                lock (gate)
                {
                    var ch = Ch(channel);
                    var from = Math.Clamp(since ?? ch.Messages.Count, 0, ch.Messages.Count);
                    since = from;
                    if (from < ch.Messages.Count || deadline.IsCompleted)
                        return new { next = ch.Messages.Count, messages = ch.Messages.Skip(from).ToList() };
                    wake = ch.Signal.Task;
                }
                await Task.WhenAny(wake, deadline);
            }
        });

        app.Lifetime.ApplicationStarted.Register(() => Task.Run(async () =>
        {
            while (!app.Lifetime.ApplicationStopping.IsCancellationRequested)
            {
                foreach (var e in events.Where(e => !e.Started && e.StartTime <= DateTime.UtcNow).ToList())
                    Start(e);
                await Task.Delay(200);
            }
        }));
        return app;
    }
}

public class Ev
{
    public string Id, Hash, Brand, Question, RightOption, Clip, Ad;
    public JsonArray Options;
    public int AdDuration;
    public double RegisterIn, StartIn;
    public int[] Prizes;
    public DateTime RegisterTime, StartTime;
    public bool Started;
}

public class Reg
{
    public string FirstName, LastName, Password, PhoneNumber;
}

public class Ans
{
    public string Answer, EventId, UserId;
    public int AnswerDuration;
    internal string Kind;
    internal Ev Ev;
    internal User User;
    internal DateTime At;
}

public class User
{
    public string Phone, PasswordHash;
    public Profile Profile;
}

public class Chan
{
    public List<JsonNode> Messages = new List<JsonNode>();
    public TaskCompletionSource Signal = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
}

public class Profile
{
    public int Age, AlternateNumber, BenefitType, DependantChildren, EventCacheDays, EmployerCategory, EmployerGrade, EmployerIndustry, Gender,
        IdentificationType, Income, JobTitle, Language, MaritalStatus, MobileNetwork, Population, Province, UserStatus;
    public bool AllowSmoking, ClubMember, Covered, DatingConsent, FreeDelegates, PushEimerNotification, PushPollNotification, PushTeamBuildNotification,
        ReceiveEventMatches, ReceivePartnerEvents, ReceiveSurveys, SecondaryBenefits, SecondaryMedicals, UnpublishProfile, WhatsAppNotification;
    public string Benefits, CoverDetail, CoverOptions, Education, EmailAddress, EmployerAddress, EmployerName, FullName, Identification, Mobile,
        Nationality, OneSignalId, OperatingSystem, PalmIdentification, PostalAddress, ResUnit, SecondaryBenefitsOptions, SecondaryMedicalsOptions,
        StreetAddress, Suburb, SurName, UserId;
}
