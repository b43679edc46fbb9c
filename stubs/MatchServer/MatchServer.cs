// Stand-in for WW2T's match server: answers WebService's HTTP calls on 127.0.0.1 (passwords in a posted form) from its own memory of users, sessions (the webpy_session_id cookie), matches and applications; it sends no mail.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class MatchServer {

	class User { public int id, elo = 1000; public string name, email, password; }
	class Match { public int id, status, result, isRated, host, guest, submittedBy; public string scenario, hostRole, dateCreated, lastSave = "", lastAutoSave = "", hostIP; }
	class Application { public int id, match, user, status; public string dateCreated; }

	const string COOKIE = "webpy_session_id=";
	static string[] APPLICATION_LIST_TYPES = { "open", "accepted", "revoked", "denied" };

	List<User> users = new List<User>();
	List<Match> matches = new List<Match>();
	List<Application> applications = new List<Application>();
	Dictionary<string, int> sessions = new Dictionary<string, int>();
	HttpListener listener = new HttpListener();

	public static string Start() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		MatchServer server = new MatchServer();
		server.listener.Prefixes.Add(url);
		server.listener.Start();
		new Thread(server.Serve) { IsBackground = true }.Start();
		return url;
	}

	void Serve() {
		while (true) {
			HttpListenerContext context = listener.GetContext();
			string cookie = context.Request.Headers["Cookie"] ?? string.Empty;
			string session = cookie.StartsWith(COOKIE) ? cookie.Substring(COOKIE.Length).Split(';')[0].Trim() : string.Empty;
			if (!sessions.ContainsKey(session)) {
				session = Guid.NewGuid().ToString("N");
				sessions[session] = 0;
			}
			NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
			byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString, form, session, context.Request.RemoteEndPoint.Address.ToString()));
			context.Response.AppendHeader("Set-Cookie", COOKIE + session + "; Path=/; HttpOnly");
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	string Answer(string path, NameValueCollection q, NameValueCollection form, string session, string ip) {
		User me = users.Find(u => u.id == sessions[session]);
		User named = users.Find(u => u.name == q["name"]);
		Match m = matches.Find(x => x.id.ToString() == q["id"]);
		Application a = applications.Find(x => x.id.ToString() == q["id"]);
		switch (path) {
			case "login":
				if (named == null || named.password != form["password"]) return Error("Wrong user name or password");
				sessions[session] = named.id;
				return Ok(UserJson(named));
			case "logout":
				sessions.Remove(session);
				return Ok("Logged out");
			case "register":
				if (named != null) return Error("User name " + q["name"] + " is taken already");
				users.Add(new User { id = users.Count + 1, name = q["name"], email = q["email"], password = form["password"] });
				return Ok(q["name"]);
			case "remind":
			case "reverify":
				if (named == null || named.email != q["email"]) return Error("No user " + q["name"] + " with email " + q["email"]);
				return Ok(named.name);
		}
		if (me == null) return Result("notauthenticated", "Not logged in", 0);
		switch (path) {
			case "":
				return Ok(UserJson(me));
			case "changepassword":
				if (me.password != form["passwordold"]) return Error("Wrong password");
				me.password = form["passwordnew"];
				return Ok(me.name);
			case "match/create":
				m = new Match { id = matches.Count + 1, scenario = q["scenario"], isRated = int.Parse(q["is_rated"]), hostRole = q["host_role"], host = me.id, dateCreated = Now() };
				matches.Add(m);
				return Ok(MatchJson(m, me));
			case "match/list":
				bool my = q["listtype"] == "my";
				return Page(matches.Where(x => (my ? x.host == me.id || applications.Any(y => y.match == x.id && y.user == me.id) : x.status == 0 && x.host != me.id)
						&& (q["showfinished"] == "true" || x.status < 3)
						&& users.Find(u => u.id == x.host).name.Contains(q["hostname"]) && x.scenario.Contains(q["scenarioname"]))
					.OrderByDescending(x => x.id).Select(x => MatchJson(x, me)), q);
			case "match/show":
				return m == null ? Error("No match " + q["id"]) : Ok(MatchJson(m, me));
			case "match/apply":
				if (m == null || m.status != 0 || m.host == me.id) return Error("Match " + q["id"] + " is not open for you");
				if (applications.Any(x => x.match == m.id && x.user == me.id)) return Error("You have applied to match " + m.id + " already");
				a = new Application { id = applications.Count + 1, match = m.id, user = me.id, dateCreated = Now() };
				applications.Add(a);
				return Ok(ApplicationJson(a));
			case "match/applications":
				if (m == null || m.host != me.id) return Error("Match " + q["id"] + " is not yours");
				return Page(applications.Where(x => x.match == m.id && Listed(q["listtype"], x.status)).OrderByDescending(x => x.id).Select(ApplicationJson), q);
			case "match/open":
			case "match/join":
				if (m == null || (m.status != 1 && m.status != 2) || (path == "match/open" ? m.host : m.guest) != me.id) return Error("Match " + q["id"] + " cannot be played by you");
				m.status = 2;
				if (path == "match/open") m.hostIP = ip;
				return Ok(new { roomID = "ww2t-match-" + m.id, id = m.id.ToString(), m.scenario, m.lastSave, m.lastAutoSave, m.hostRole });
			case "match/queryhost":
				return m == null || m.hostIP == null ? Error("Match " + q["id"] + " is not hosted") : Ok(m.hostIP);
			case "match/delete":
				if (m == null || m.host != me.id || m.status > 1) return Error("Match " + q["id"] + " cannot be deleted by you");
				m.status = 9;
				foreach (Application x in applications.Where(x => x.match == m.id && x.status <= 1)) x.status = 3;
				return Ok(m.id);
			case "match/save":
				if (m == null || (m.host != me.id && m.guest != me.id)) return Error("Match " + q["id"] + " is not yours");
				m.lastSave = q["last_save"];
				m.lastAutoSave = q["last_autosave"];
				return Ok(m.id);
			case "match/finish":
				if (m == null || m.status != 2 || (m.host != me.id && m.guest != me.id)) return Error("Match " + q["id"] + " is not being played by you");
				User host = users.Find(u => u.id == m.host), guest = users.Find(u => u.id == m.guest);
				bool hostWon = (q["attackerwon"] == "true") == (m.hostRole == "scenarioAttacker");
				int change = (int)Math.Round(32 * ((hostWon ? 1 : 0) - 1 / (1 + Math.Pow(10, (guest.elo - host.elo) / 400.0))));
				if (m.submittedBy != 0 && m.submittedBy != me.id) {
					m.status = 3;
					m.result = hostWon ? 0 : 1;
					host.elo += change;
					guest.elo -= change;
					change = 0;
				}
				m.submittedBy = me.id;
				return Ok(new { matchID = m.id, m.hostRole, nameHost = host.name, nameGuest = guest.name, hostID = host.id, guestID = guest.id, newEloValueHost = host.elo + change, newEloValueGuest = guest.elo - change, hostwon = hostWon ? 1 : 0, matchStatus = m.status });
			case "application/list":
				return Page(applications.Where(x => x.user == me.id && Listed(q["listtype"], x.status)).OrderByDescending(x => x.id).Select(ApplicationJson), q);
			case "application/show":
				return a == null ? Error("No application " + q["id"]) : Ok(ApplicationJson(a));
			case "application/accept":
			case "application/deny":
			case "application/revoke":
				m = a == null ? null : matches.Find(x => x.id == a.match);
				if (a == null || a.status != 0 || (path == "application/revoke" ? a.user : m.host) != me.id || (path == "application/accept" && m.status != 0)) return Error("Application " + q["id"] + " cannot be changed by you");
				a.status = path == "application/accept" ? 1 : path == "application/revoke" ? 2 : 3;
				if (a.status == 1) {
					m.status = 1;
					m.guest = a.user;
				}
				return Ok(ApplicationJson(a));
		}
		return Error("No such call " + path);
	}

	static bool Listed(string listType, int status) {
		return listType == "openaccepted" ? status <= 1 : status == Array.IndexOf(APPLICATION_LIST_TYPES, listType);
	}

	static string Now() {
		return DateTime.Now.ToString("yyyy-MM-dd HH:mm");
	}

	object UserJson(User u) {
		return new { u.id, u.name, u.elo };
	}

	object MatchJson(Match m, User me) {
		User host = users.Find(u => u.id == m.host), guest = users.Find(u => u.id == m.guest);
		return new { m.id, m.scenario, m.status, m.result, m.dateCreated, m.isRated, m.hostRole, guestUserName = guest?.name, hostUserName = host.name, guestElo = guest == null ? 0 : guest.elo, hostElo = host.elo, m.lastAutoSave, m.lastSave,
			applicationsCount = applications.Count(x => x.match == m.id && x.status == 0), matchHostID = m.host, matchGuestID = m.guest,
			applicationUserID = applications.Any(x => x.match == m.id && x.user == me.id) ? me.id : -1 };
	}

	object ApplicationJson(Application a) {
		Match m = matches.Find(x => x.id == a.match);
		User applicant = users.Find(u => u.id == a.user), host = users.Find(u => u.id == m.host);
		return new { a.id, matchID = a.match, a.status, a.dateCreated, applicationUserID = a.user, matchHostID = m.host, applicationUserName = applicant.name, applicationElo = applicant.elo, hostUserName = host.name, scenarioName = m.scenario };
	}

	string Page(IEnumerable<object> items, NameValueCollection q) {
		List<object> all = items.ToList();
		return Result("ok", all.Skip(int.Parse(q["page"])).Take(20).ToList(), all.Count);
	}

	static string Ok(object payload) {
		return Result("ok", payload, 0);
	}

	static string Error(string message) {
		return Result("error", message, 0);
	}

	static string Result(string result, object payload, int rows) {
		return JsonSerializer.Serialize(new { result, payload, rows });
	}
}
