// Stand-in for the game's server (which cannot be had): a small HTTP server on 127.0.0.1 that answers
// the seven requests NetWorkControl posts, keeping accounts and roles in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public class Role { public string name { get; set; } public int year { get; set; } public int sexual { get; set; } public int player { get; set; } public int id { get; set; } }
    public class Account { public string mobile { get; set; } public string password { get; set; } public List<Role> roles { get; set; } = new List<Role>(); }
    public class Data { public int nextId { get; set; } = 1; public List<Account> accounts { get; set; } = new List<Account>(); }

    public class Server : IDisposable
    {
        const int LOGIN_SUCCESS = 200101, REGISTER_SUCCESS = 201101, CHOICE_PLAYER_SUCCESS = 201102, CREAT_PLAYER_SUCCESS = 201103,
            SEND_CODE_SUCCESS = 201501, USER_NAME_ERROR = 401102, USER_PASSWORD_ERROR = 401103, NONE_DATA_ERROR = 404101,
            NONE_CACHE_ERROR = 404102, PARAMETER_ERROR = 4221000, PARAMETER_ALL_ERROR = 4221004, CODE_ERROR = 4221018;
        /// <summary>The mobile AccountInfoUse.Login sends for a visitor login; the account is made on first login.</summary>
        public const string VISITOR = "Visitor";
        static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly string dataFile, version;
        readonly TextWriter log;
        readonly Data data;
        readonly Dictionary<string, string> tokens = new Dictionary<string, string>();   // token -> mobile
        readonly Dictionary<string, int> codes = new Dictionary<string, int>();          // mobile -> last code sent
        readonly Random rnd = new Random();
        HttpListener listener;
        Thread thread;

        public Server(string dataFile, string version, TextWriter log)
        {
            this.dataFile = dataFile; this.version = version; this.log = log;
            data = File.Exists(dataFile) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile)) ?? new Data() : new Data();
        }

        public int Start(int port = 0)
        {
            if (port == 0)
            {
                var t = new TcpListener(IPAddress.Loopback, 0);
                t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
            return port;
        }

        public void Dispose()
        {
            var l = listener; listener = null;
            if (l != null) { try { l.Stop(); l.Close(); } catch { } }
        }

        void Loop()
        {
            while (listener != null)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                try { Handle(ctx); } catch (Exception e) { Log("GameServer: error " + e.Message); try { ctx.Response.Abort(); } catch { } }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string answer;
            lock (data)
            {
                JsonElement r;
                try { r = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body).RootElement; }
                catch (JsonException) { r = JsonDocument.Parse("{}").RootElement; }
                if (r.ValueKind != JsonValueKind.Object) r = JsonDocument.Parse("{}").RootElement;
                answer = Route(ctx.Request.Url.AbsolutePath.TrimEnd('/'), r);
            }
            var res = ctx.Response;
            res.StatusCode = answer == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
            res.ContentType = answer == null ? "text/plain" : "application/json; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }

        string Route(string path, JsonElement r)
        {
            switch (path)
            {
                case "/api/game/login": return Login(r);
                case "/api/geometry/check-role-five": return CheckRole(r);
                case "/api/game/register": return Register(r);
                case "/api/message/send-message": return SendCode(r);
                case "/api/geometry/role-create-five": return CreateRole(r);
                case "/api/game/version-check": return Answer(null, LOGIN_SUCCESS, Str(r, "version") == version ? "1" : "0");
                case "/api/geometry/finish-level-five": return Finish(r);
                default: return null;
            }
        }

        string Login(JsonElement r)
        {
            string mobile = Str(r, "mobile"), password = Str(r, "password");
            Account a = Find(mobile);
            if (a == null && mobile == VISITOR) { a = new Account { mobile = mobile, password = password }; data.accounts.Add(a); Save(); }
            if (a == null) return Answer(null, USER_NAME_ERROR, "");
            if (a.password != password) return Answer(null, USER_PASSWORD_ERROR, "");
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = a.mobile;
            return Answer(token, LOGIN_SUCCESS, Infos(a.roles));   // no role: {"infos":[]} opens the create-role window
        }

        string CheckRole(JsonElement r)
        {
            Account a = Auth(r, out string err);
            if (a == null) return err;
            Role role = a.roles.Find(x => x.id == Int(r, "playerid"));
            return role == null ? Answer(Str(r, "token"), NONE_DATA_ERROR, "") : Answer(Str(r, "token"), CHOICE_PLAYER_SUCCESS, Infos(new List<Role> { role }));
        }

        string Register(JsonElement r)
        {
            string mobile = Str(r, "mobile"), password = Str(r, "password");
            if (string.IsNullOrEmpty(mobile) || string.IsNullOrEmpty(password)) return Answer(null, PARAMETER_ERROR, "");
            if (Find(mobile) != null) return Answer(null, PARAMETER_ALL_ERROR, "");
            if (!codes.TryGetValue(mobile, out int code) || code != Int(r, "code")) return Answer(null, CODE_ERROR, "");
            codes.Remove(mobile);
            data.accounts.Add(new Account { mobile = mobile, password = password });
            Save();
            return Answer(null, REGISTER_SUCCESS, "");
        }

        string SendCode(JsonElement r)
        {
            string mobile = Str(r, "mobile");
            if (string.IsNullOrEmpty(mobile)) return Answer(null, PARAMETER_ERROR, "");
            int code = rnd.Next(1000, 10000);
            codes[mobile] = code;
            Log("GameServer: code for " + mobile + " is " + code);
            return Answer(null, SEND_CODE_SUCCESS, "");
        }

        string CreateRole(JsonElement r)
        {
            Account a = Auth(r, out string err);
            if (a == null) return err;
            string name = Str(r, "name");
            if (string.IsNullOrEmpty(name)) return Answer(Str(r, "token"), PARAMETER_ERROR, "");
            // The newest role comes first: AccountInfoUse enters infos[0] after creating and after logging in.
            a.roles.Insert(0, new Role { name = name, year = Int(r, "year"), sexual = Int(r, "sexual"), player = Int(r, "player"), id = data.nextId++ });
            Save();
            return Answer(Str(r, "token"), CREAT_PLAYER_SUCCESS, Infos(a.roles));
        }

        string Finish(JsonElement r)
        {
            Account a = Auth(r, out string err);
            if (a == null) return err;
            int id = Int(r, "playerid");
            if (a.roles.Find(x => x.id == id) == null) return Answer(Str(r, "token"), NONE_DATA_ERROR, "");
            Log("GameServer: finish chapter " + Int(r, "chapterid") + " stage " + Int(r, "levelid") + " by " + a.mobile + " role " + id);
            return Answer(Str(r, "token"), LOGIN_SUCCESS, "");
        }

        /// <summary>Checks mobile, password and the token from login; on failure gives null and the answer in err.</summary>
        Account Auth(JsonElement r, out string err)
        {
            string mobile = Str(r, "mobile"), token = Str(r, "token");
            Account a = Find(mobile);
            err = a == null ? Answer(null, USER_NAME_ERROR, "")
                : a.password != Str(r, "password") ? Answer(null, USER_PASSWORD_ERROR, "")
                : token == null || !tokens.TryGetValue(token, out string m) || m != a.mobile ? Answer(null, NONE_CACHE_ERROR, "") : null;
            return err == null ? a : null;
        }

        Account Find(string mobile) => mobile == null ? null : data.accounts.Find(x => x.mobile == mobile);

        static string Infos(List<Role> roles) => JsonSerializer.Serialize(new { infos = roles }, Opt);

        static string Answer(string token, int status, string message) => JsonSerializer.Serialize(new { token, status_code = status, message }, Opt);

        static string Str(JsonElement r, string name) =>
            !r.TryGetProperty(name, out var v) ? null : v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();

        static int Int(JsonElement r, string name) =>
            r.TryGetProperty(name, out var v) && (v.ValueKind == JsonValueKind.Number ? v.TryGetInt32(out int i) : int.TryParse(v.ValueKind == JsonValueKind.String ? v.GetString() : "", out i)) ? i : 0;

        void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(dataFile));
            Directory.CreateDirectory(dir);
            File.WriteAllText(dataFile, JsonSerializer.Serialize(data, new JsonSerializerOptions(Opt) { WriteIndented = true }));
        }

        void Log(string line)
        {
            if (log == null) return;
            lock (log) { log.WriteLine(line); log.Flush(); }
        }
    }
}
