// Stand-in for the photo-album app's servers (album API, media/config host, cloud bucket), written from the app's callers.
// Users, albums (cates) and items (photos) kept in DIR/db.json; every answer is built from that data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AlbumServer
{
    public static class Form
    {
        public static Dictionary<string, string> Parse(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }
    }

    public class Db
    {
        public Dictionary<string, long> Next { get; set; } = new Dictionary<string, long>();
        public List<Dictionary<string, string>> Users { get; set; } = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> Cates { get; set; } = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> Photos { get; set; } = new List<Dictionary<string, string>>();
    }

    public class Store
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = true,
        };
        static readonly string[] ProfileFields = { "nickname", "sex", "birthday", "qq", "mobile", "area", "sign", "address", "weixin" };
        static readonly string[] ShowUserFields = { "nickname", "sex", "birthday", "qq", "mobile", "area", "sign", "address", "weixin",
            "status", "last_login_ip", "last_login_time", "reg_ip", "reg_time" };
        static readonly string[] PhotoFields = { "id", "photo", "video", "cate_id", "title", "auth_rule", "ext1", "ext2", "ext3", "description" };

        readonly string file;
        readonly object gate = new object();
        readonly Db db;

        public Store(string file)
        {
            this.file = file;
            db = File.Exists(file) ? JsonSerializer.Deserialize<Db>(File.ReadAllText(file), Options) : new Db();
        }

        public static string ToJson(JsonNode node) => node.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

        void Save()
        {
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(db, Options));
            File.Move(tmp, file, true);
        }

        string NewId(string kind)
        {
            db.Next.TryGetValue(kind, out long n);
            db.Next[kind] = n + 1;
            return (n + 1).ToString();
        }

        static string Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        static string Get(Dictionary<string, string> d, string key) => d.TryGetValue(key, out string v) && v != null ? v : "";
        static long Num(string id) => long.TryParse(id, out long n) ? n : 0;

        static JsonObject Obj(params string[] kv)
        {
            var o = new JsonObject();
            for (int i = 0; i + 1 < kv.Length; i += 2) o[kv[i]] = kv[i + 1];
            return o;
        }

        static JsonObject Pick(Dictionary<string, string> d, string[] keys)
        {
            var o = new JsonObject();
            foreach (string k in keys) o[k] = Get(d, k);
            return o;
        }

        // start/length paging; a missing or non-positive length means "all".
        static IEnumerable<T> Page<T>(IEnumerable<T> items, Dictionary<string, string> f)
        {
            int.TryParse(Get(f, "start"), out int start);
            int.TryParse(Get(f, "length"), out int length);
            items = items.Skip(Math.Max(0, start));
            return length > 0 ? items.Take(length) : items;
        }

        Dictionary<string, string> User(string id) => db.Users.FirstOrDefault(u => u["id"] == id);

        public JsonNode Api(string action, Dictionary<string, string> f)
        {
            lock (gate)
            {
                string errKey = action == "add_photo" ? "error_code" : "err_code";
                string error = null, code = "1";
                JsonNode answer = Run(action, f, ref error, ref code);
                if (error != null) return Obj(errKey, code, "err_mess", error);
                return answer;
            }
        }

        JsonNode Run(string action, Dictionary<string, string> f, ref string error, ref string code)
        {
            string uid = Get(f, "userid");
            var user = User(uid);
            bool needsUser = action != "register" && action != "login" && action != "get_cate_list" && action != "get_photo_list";
            if (needsUser && user == null && IsKnown(action)) { error = "用户不存在"; code = "2"; return null; }
            switch (action)
            {
                case "register":
                {
                    string name = Get(f, "username");
                    if (name.Length == 0 || Get(f, "password").Length == 0) { error = "用户名和密码不能为空"; return null; }
                    if (db.Users.Any(u => u["username"] == name)) { error = "用户名已存在"; code = "3"; return null; }
                    string now = Now();
                    var u2 = new Dictionary<string, string>
                    {
                        ["id"] = NewId("user"), ["username"] = name, ["email"] = Get(f, "email"), ["password"] = Get(f, "password"),
                        ["status"] = "1", ["last_login_ip"] = "127.0.0.1", ["last_login_time"] = now, ["reg_ip"] = "127.0.0.1", ["reg_time"] = now,
                    };
                    foreach (string k in ProfileFields) u2[k] = "";
                    u2["sex"] = "0";
                    db.Users.Add(u2);
                    Save();
                    return Obj("status", "success");
                }
                case "login":
                {
                    var u2 = db.Users.FirstOrDefault(u => u["username"] == Get(f, "username") && u["password"] == Get(f, "password"));
                    if (u2 == null) { error = "用户名或密码错误"; code = "4"; return null; }
                    u2["last_login_time"] = Now();
                    Save();
                    return Obj("userid", u2["id"]);
                }
                case "show_user":
                    return Pick(user, ShowUserFields);
                case "edit_user":
                {
                    if (Get(f, "oldPassword") != user["password"]) { error = "原密码错误"; code = "5"; return null; }
                    foreach (string k in ProfileFields.Append("password"))
                        if (f.ContainsKey(k)) user[k] = f[k];
                    Save();
                    return Obj("status", "success");
                }
                case "add_cate":
                {
                    var c = new Dictionary<string, string>
                    {
                        ["id"] = NewId("cate"), ["cate_name"] = Get(f, "cate_name"), ["new_field1"] = Get(f, "new_field1"),
                        ["uid"] = uid, ["sort"] = "0", ["date_time"] = Now(),
                    };
                    db.Cates.Add(c);
                    Save();
                    return Obj("cate_id", c["id"]);
                }
                case "get_cate_list":
                {
                    var list = new JsonArray();
                    var cates = db.Cates.Where(c => c["uid"] == uid).OrderByDescending(c => Num(c["id"]));
                    foreach (var c in Page(cates, f)) list.Add(Pick(c, new[] { "id", "cate_name", "new_field1", "uid", "sort", "date_time" }));
                    return list;
                }
                case "delete_cate":
                {
                    string cid = Get(f, "cate_id");
                    var c = db.Cates.FirstOrDefault(x => x["id"] == cid && x["uid"] == uid);
                    if (c == null) { error = "相册不存在"; code = "6"; return null; }
                    db.Cates.Remove(c);
                    db.Photos.RemoveAll(p => p["cate_id"] == cid);
                    Save();
                    return Obj("status", "success");
                }
                case "add_photo":
                {
                    var p = new Dictionary<string, string> { ["id"] = NewId("photo"), ["uid"] = uid, ["date_time"] = Now() };
                    foreach (string k in PhotoFields.Skip(1)) p[k] = Get(f, k);
                    db.Photos.Add(p);
                    Save();
                    return Obj("id", p["id"]);
                }
                case "edit_photo":
                {
                    var p = db.Photos.FirstOrDefault(x => x["id"] == Get(f, "photo_id") && x["uid"] == uid);
                    if (p == null) { error = "照片不存在"; code = "7"; return null; }
                    foreach (string k in PhotoFields.Skip(1))
                    {
                        string formKey = k == "photo" ? "Photo" : k;
                        if (f.ContainsKey(formKey)) p[k] = f[formKey];
                    }
                    Save();
                    return Obj("status", "success");
                }
                case "delete_photo":
                {
                    int n = db.Photos.RemoveAll(x => x["id"] == Get(f, "photo_id") && x["uid"] == uid);
                    if (n == 0) { error = "照片不存在"; code = "7"; return null; }
                    Save();
                    return Obj("status", "success");
                }
                case "get_photo_list":
                {
                    string cid = Get(f, "cate_id"), sign = Get(f, "check_sign");
                    var items = db.Photos.Where(p => p["uid"] == uid && (cid.Length == 0 || p["cate_id"] == cid)
                                                     && (sign != "1" || Get(p, "auth_rule") == "1"))
                                         .OrderByDescending(p => Num(p["id"]));
                    var o = Obj("check_sign", sign);
                    int i = 0;
                    foreach (var p in Page(items, f)) o[(i++).ToString()] = Pick(p, PhotoFields);
                    return o;
                }
                default:
                    error = "unknown action: " + action; code = "404";
                    return null;
            }
        }

        static bool IsKnown(string action) => Array.IndexOf(new[] { "show_user", "edit_user", "add_cate", "delete_cate",
            "add_photo", "edit_photo", "delete_photo" }, action) >= 0;

        // The "/<userid>.html" page of published items (auth_rule "1"), newest first.
        public JsonNode PublicImages(string uid, string host)
        {
            lock (gate)
            {
                var images = new JsonArray();
                foreach (var p in db.Photos.Where(p => p["uid"] == uid && Get(p, "auth_rule") == "1").OrderByDescending(p => Num(p["id"])))
                    images.Add(Obj("image", "http://" + host + "/" + Get(p, "photo").TrimStart('/'), "name", p["id"],
                        "video", "http://" + host + "/" + Get(p, "video").TrimStart('/'),
                        "ratio", Get(p, "ext3"), "pose", Get(p, "ext2"), "mode", Get(p, "ext1")));
                var o = new JsonObject();
                o["images"] = images;
                return o;
            }
        }
    }
}
