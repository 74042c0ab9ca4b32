// Stand-in for the platform's backend (web API state): members, sessions, friends, tournaments, offline challenge
// requests and match history, kept in memory and seeded from members.json. Every call runs under one lock.
// Rules (DESIGN.md): fee prize × 60 match points or 1 energy point; reward points prize × 50 or 1, to every player who
// posts a score; the winner gets the prize in $ (cash and winnings). Equal scores: the first to post wins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

class Member
{
	public int id, region, matchPoints, freePoints, rewardPoints, cash, winnings;
	public string username, email, password, name, avatar, flag;
	public List<int> friends = new List<int>();
}

class Seed
{
	public List<Member> members = new List<Member>();
	public List<int[]> friendRequests = new List<int[]>();
	public List<string> espGames = new List<string>();
}

class Entry { public int mid, score = -1, order; public bool refunded; }

class Tournament { public int id, prize, seed; public bool smart, decided; public List<Entry> entries = new List<Entry>(); }

class OfflineRequest { public int id, from, to, prize, seed, status = 1, fromScore = -1, toScore = -1, winner; public bool cancelled; }

class Match { public int mid, rival, prize, score, rivalScore, won; public long time; }

class State
{
	public string baseUrl = "";
	readonly object gate = new object();
	readonly Random random = new Random();
	readonly Dictionary<int, Member> members = new Dictionary<int, Member>();
	readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
	readonly Dictionary<int, Tournament> tournaments = new Dictionary<int, Tournament>();
	readonly List<OfflineRequest> requests = new List<OfflineRequest>();
	readonly List<Match> matches = new List<Match>();
	readonly HashSet<int> paymentAllowed = new HashSet<int>();
	List<int[]> friendRequests;
	List<string> espGames;
	int nextId = 1, order;

	public static State Load(string file)
	{
		Seed seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true });
		State s = new State { friendRequests = seed.friendRequests, espGames = seed.espGames };
		foreach (Member m in seed.members)
			s.members[m.id] = m;
		foreach (Member m in seed.members)
			foreach (int f in m.friends)
				if (!s.members[f].friends.Contains(m.id))
					s.members[f].friends.Add(m.id);
		return s;
	}

	public string AllowPayment(int member)
	{
		lock (gate)
		{
			if (!members.ContainsKey(member))
				return "unknown member";
			paymentAllowed.Add(member);
			return "ok";
		}
	}

	/// <summary>Answers one API request (name = the client's component name) with an object serialized as JSON.</summary>
	public object Call(string api, Dictionary<string, string> f)
	{
		lock (gate)
		{
			string sid = Arg(f, "sid");
			int me;
			sessions.TryGetValue(sid, out me);
			switch (api)
			{
				case "Login": return Login(Arg(f, "username").Trim(), Arg(f, "password"));
				case "RegisterDragon": return Register(Arg(f, "referrer"), Arg(f, "email").Trim(), Arg(f, "password"));
				case "GameInformation": return new { error = "", ServerTime = (int)Now() };
				case "EspAllowed": return new { error = "", allowed = espGames.Contains("*") || espGames.Contains(Arg(f, "game_id")) };
				case "GetRegion":
					if (sid == "")
						return new { error = "", region = 1, realRegion = 1 };
					break;
			}
			if (me == 0)
				return Err("Invalid session");
			Member m = members[me];
			switch (api)
			{
				case "GetRegion": return new { error = "", region = m.region, realRegion = m.region };
				case "Logout": sessions.Remove(sid); return Ok();
				case "PlayerInformation":
					return new { error = "", member_id = m.id, name = m.name, username = m.username, avatar_image = Url(m.avatar), country_flag = Url(m.flag) };
				case "GamePoints": return new { error = "", m.matchPoints, m.freePoints, m.rewardPoints, m.cash };
				case "AddGamePoints":
					if (Arg(f, "type") != "FreePlayPoints")
						return Err("Unknown point type " + Arg(f, "type"));
					m.freePoints += Int(f, "amount");
					return Ok();
				case "PurchaseMatchPoints": return Purchase(m, Int(f, "amount"), Arg(f, "password"));
				case "GetFriends":
				{
					List<Member> all = m.friends.OrderBy(id => id).Select(id => members[id]).ToList();
					int next;
					List<Member> page = PageOf(all, Int(f, "page"), Int(f, "page_size"), out next);
					return new { error = "", friends = page.Select(x => FriendJson(x, true)).ToArray(), total = all.Count, next_friends = next };
				}
				case "SearchFriends": return Search(m, Arg(f, "key").Trim().ToLowerInvariant(), Arg(f, "by"), Arg(f, "is_friend") != "n", Int(f, "page"), Int(f, "page_size"));
				case "FilterFriendsIds":
					return new { error = "", friends = Ints(f, "ids").Distinct().Where(m.friends.Contains).Select(id => FriendJson(members[id], true)).ToArray() };
				case "GetFriendRequests":
					return new { error = "", requests = friendRequests.Where(q => q[1] == me).Reverse().Select(q => RequestJson(members[q[0]])).ToArray() };
				case "GetSentFriendRequests":
					return new { error = "", requests = friendRequests.Where(q => q[0] == me).Reverse().Select(q => RequestJson(members[q[1]])).ToArray() };
				case "SendFriendRequest": return SendFriendRequest(m, Int(f, "member_id"));
				case "AcceptFriendRequest":
				case "DeclineFriendRequest":
				case "DeleteSentFriendRequest":
				{
					int other = Int(f, "member_id");
					bool sent = api == "DeleteSentFriendRequest";
					if (friendRequests.RemoveAll(q => q[0] == (sent ? me : other) && q[1] == (sent ? other : me)) == 0)
						return Err("Friend request not found");
					if (api == "AcceptFriendRequest")
						MakeFriends(m, members[other]);
					return Ok();
				}
				case "ChallengeTournamentInitializeSmartMatch": return InitializeSmartMatch(m, Int(f, "prize"));
				case "ChallengeTournamentFinalizeSmartMatch": return FinalizeSmartMatch(m, f);
				case "ChallengeTournamentInitializeCompetitors": return InitializeCompetitors(m, Int(f, "prize"), Ints(f, "competitors"));
				case "ChallengeTournamentWinnerFinalize": return WinnerFinalize(m, f);
				case "ChallengeTournamentRefund": return Refund(m, f);
				case "ChallengeTournamentCreateRequest": return CreateRequest(m, Int(f, "competitor_id"), Int(f, "prize"));
				case "ChallengeTournamentRequests":
					return new
					{
						error = "",
						requests = requests.Where(r => (r.from == me && !r.cancelled && r.fromScore < 0) || (r.to == me && !r.cancelled && r.status != 3 && r.toScore < 0))
							.OrderByDescending(r => r.id).Select(ChallengeJson).ToArray()
					};
				case "ChallengeTournamentReject": return Reject(m, Int(f, "request_id"));
				case "ChallengeTournamentPlay": return Play(m, Int(f, "request_id"), Math.Max(0, Int(f, "score")));
				case "ChallengeTournamentHistory":
				{
					int next;
					List<Match> page = PageOf(matches.Where(x => x.mid == me).Reverse().ToList(), Int(f, "page"), Int(f, "page_size"), out next);
					return new { error = "", history = page.Select(x => HistoryJson(m, x)).ToArray(), next = next };
				}
				case "ChallengeTournamentTopWinners":
				case "ChallengeTournamentTopWinnerFriends":
				{
					bool friendsOnly = api == "ChallengeTournamentTopWinnerFriends";
					List<Member> ranked = members.Values.Where(x => x.winnings > 0 && (!friendsOnly || x.id == me || m.friends.Contains(x.id)))
						.OrderByDescending(x => x.winnings).ThenBy(x => x.id).ToList();
					int count = Int(f, "count");
					List<object> rows = new List<object>();
					for (int i = 0; i < ranked.Count; i++)
						if (i < count || ranked[i].id == me)
							rows.Add(new { mid = ranked[i].id.ToString(), name = ranked[i].name, avatar_image = Url(ranked[i].avatar), rank = i + 1, me = ranked[i].id == me ? 1 : 0, winnings = ranked[i].winnings.ToString() });
					return new { error = "", ranks = rows.ToArray() };
				}
			}
			return Err("Unknown request " + api);
		}
	}

	// ---- members, sessions, points

	object Login(string user, string password)
	{
		Member m = members.Values.FirstOrDefault(x => (Same(x.username, user) || Same(x.email, user)) && x.password == password);
		return m == null ? Err("Wrong username or password") : NewSession(m);
	}

	object Register(string referrer, string email, string password)
	{
		Member by;
		if (!members.TryGetValue(ParseInt(referrer), out by))
			return Err("Invalid invitation link, please ask your friend for a new one");
		int at = email.IndexOf('@');
		if (at < 1 || at == email.Length - 1)
			return Err("Please enter a valid e-mail address");
		if (password == "")
			return Err("Please enter a password");
		if (members.Values.Any(x => Same(x.email, email)))
			return Err("This e-mail is already registered");
		int id = members.Keys.Max() + 1;
		string user = email.Substring(0, at);
		if (members.Values.Any(x => Same(x.username, user)))
			user += id;
		Member m = new Member { id = id, username = user, email = email, password = password, name = user, region = by.region, freePoints = 5, avatar = "images/avatar/" + id + ".png", flag = "images/flag/" + by.region + ".png" };
		members[id] = m;
		MakeFriends(m, by);
		return NewSession(m);
	}

	object NewSession(Member m)
	{
		string sid = Guid.NewGuid().ToString("N");
		sessions[sid] = m.id;
		return new { error = "", sid = sid, member_id = m.id };
	}

	// Billing stand-in: the eWallet pays only when a test allowed it (GET /test/allow-payment?member=<id>), once.
	object Purchase(Member m, int amount, string passwordMd5)
	{
		if (amount != 10 && amount != 20 && amount != 30 && amount != 50)
			return Err("Invalid amount");
		string md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(m.password)));
		if (!Same(md5, passwordMd5))
			return Err("Wrong password");
		if (!paymentAllowed.Remove(m.id))
			return Err("Payment declined: not enough funds in your eWallet");
		m.matchPoints += amount * 100;
		return Ok();
	}

	// ---- friends

	object Search(Member m, string key, string by, bool friends, int page, int pageSize)
	{
		if (key == "")
			return Err("Please enter a keyword to search");
		List<Member> found = members.Values.Where(x => x.id != m.id && m.friends.Contains(x.id) == friends
			&& (by == "username" ? x.username : by == "email" ? x.email : x.name).ToLowerInvariant().Contains(key)).OrderBy(x => x.id).ToList();
		int next;
		List<Member> slice = PageOf(found, page, pageSize, out next);
		return new { error = "", friends = slice.Select(x => FriendJson(x, friends)).ToArray(), next_friends = next };
	}

	object SendFriendRequest(Member m, int to)
	{
		Member other;
		if (!members.TryGetValue(to, out other) || to == m.id)
			return Err("Member not found");
		if (m.friends.Contains(to))
			return Err(other.name + " is already your friend");
		if (friendRequests.Any(q => q[0] == m.id && q[1] == to))
			return Err("Friend Request already sent");
		if (friendRequests.RemoveAll(q => q[0] == to && q[1] == m.id) > 0)
			MakeFriends(m, other);
		else
			friendRequests.Add(new int[] { m.id, to });
		return Ok();
	}

	void MakeFriends(Member a, Member b)
	{
		if (!a.friends.Contains(b.id)) a.friends.Add(b.id);
		if (!b.friends.Contains(a.id)) b.friends.Add(a.id);
		friendRequests.RemoveAll(q => (q[0] == a.id && q[1] == b.id) || (q[0] == b.id && q[1] == a.id));
	}

	// ---- tournaments (smart match and real time)

	object InitializeSmartMatch(Member m, int prize)
	{
		string e = FeeError(m, prize);
		if (e != null)
			return Err(e);
		Charge(m, prize, -1);
		Tournament t = tournaments.Values.Where(x => x.smart && !x.decided && x.prize == prize && x.entries.Count == 1 && x.entries[0].mid != m.id)
			.OrderBy(x => x.id).FirstOrDefault() ?? NewTournament(prize, true);
		t.entries.Add(new Entry { mid = m.id });
		return new { error = "", tournament_id = t.id.ToString(), seed = t.seed.ToString() };
	}

	object FinalizeSmartMatch(Member m, Dictionary<string, string> f)
	{
		Tournament t;
		Entry en;
		string e = FindEntry(m, f, out t, out en);
		if (e == null && en.score >= 0)
			e = "Score already posted";
		if (e != null)
			return Err(e);
		en.score = Math.Max(0, Int(f, "score"));
		en.order = ++order;
		m.rewardPoints += RewardPoints(t.prize);
		if (t.entries.Count < 2 || t.entries.Any(x => x.score < 0))
			return new { error = "", winner = "" };
		Entry w = t.entries.OrderByDescending(x => x.score).ThenBy(x => x.order).First();
		Settle(t, w);
		return new { error = "", winner = w.mid.ToString() };
	}

	object InitializeCompetitors(Member m, int prize, int[] competitors)
	{
		List<Member> players = new List<Member> { m };
		foreach (int id in competitors.Distinct())
		{
			if (id == m.id || !members.ContainsKey(id))
				return Err("Competitor not found");
			players.Add(members[id]);
		}
		if (players.Count < 2)
			return Err("Competitor not found");
		foreach (Member p in players)
		{
			string e = FeeError(p, prize);
			if (e != null)
				return Err(p == m ? e : p.name + ": " + e);
		}
		Tournament t = NewTournament(prize, false);
		foreach (Member p in players)
		{
			Charge(p, prize, -1);
			t.entries.Add(new Entry { mid = p.id });
		}
		return new { error = "", tournament_id = t.id.ToString() };
	}

	// The caller is the winner; it reports its own and the competitors' scores.
	object WinnerFinalize(Member m, Dictionary<string, string> f)
	{
		Tournament t;
		Entry en;
		string e = FindEntry(m, f, out t, out en);
		if (e == null && (t.smart || t.entries.Any(x => x.refunded)))
			e = "This match can't be finalized";
		if (e != null)
			return Err(e);
		int[] ids = Ints(f, "competitors"), scores = Ints(f, "competitor_scores");
		if (ids.Length == 0 || ids.Any(id => id == m.id || !t.entries.Any(x => x.mid == id)))
			return Err("Competitor not found");
		en.score = Int(f, "score");
		for (int i = 0; i < ids.Length; i++)
			t.entries.First(x => x.mid == ids[i]).score = i < scores.Length ? scores[i] : 0;
		foreach (Entry x in t.entries)
			members[x.mid].rewardPoints += RewardPoints(t.prize);
		Settle(t, en);
		return Ok();
	}

	// Gives the caller's fee back. A smart match entry leaves the tournament, whose other player waits for a new rival.
	object Refund(Member m, Dictionary<string, string> f)
	{
		Tournament t;
		Entry en;
		string e = FindEntry(m, f, out t, out en);
		if (e == null && t.smart && en.score >= 0)
			e = "Score already posted";
		if (e != null)
			return Err(e);
		if (!en.refunded)
			Charge(m, t.prize, +1);
		en.refunded = true;
		if (t.smart)
			t.entries.Remove(en);
		t.decided = t.entries.All(x => x.refunded);
		return Ok();
	}

	Tournament NewTournament(int prize, bool smart)
	{
		Tournament t = new Tournament { id = nextId++, prize = prize, seed = random.Next(1, 10000), smart = smart };
		tournaments[t.id] = t;
		return t;
	}

	string FindEntry(Member m, Dictionary<string, string> f, out Tournament t, out Entry en)
	{
		en = null;
		if (!tournaments.TryGetValue(Int(f, "tournament_id"), out t) || (en = t.entries.Find(x => x.mid == m.id)) == null)
			return "Tournament not found";
		return t.decided ? "This match is already over" : null;
	}

	// Winner paid, one history row for every player (the winner's rival is the first other player).
	void Settle(Tournament t, Entry w)
	{
		t.decided = true;
		Pay(members[w.mid], t.prize);
		foreach (Entry a in t.entries)
		{
			Entry b = a == w ? t.entries.First(x => x != w) : w;
			AddMatch(a.mid, a.score, b.mid, b.score, t.prize, a == w);
		}
	}

	// ---- offline challenge requests

	object CreateRequest(Member m, int to, int prize)
	{
		if (to == m.id || !members.ContainsKey(to))
			return Err("Member not found");
		string e = FeeError(m, prize);
		if (e != null)
			return Err(e);
		Charge(m, prize, -1);
		requests.Add(new OfflineRequest { id = nextId++, from = m.id, to = to, prize = prize, seed = random.Next(1, 10000) });
		return Ok();
	}

	// The receiver rejects (status 3), the sender cancels; a pending request's fee goes back to the sender.
	object Reject(Member m, int id)
	{
		OfflineRequest r = requests.Find(x => x.id == id && (x.from == m.id || x.to == m.id) && !x.cancelled);
		if (r == null)
			return Err("Challenge request not found");
		if (r.status == 2)
			return Err("This challenge was already accepted");
		if (r.status == 1)
			Charge(members[r.from], r.prize, +1);
		if (r.from == m.id)
			r.cancelled = true;
		else
			r.status = 3;
		return Ok();
	}

	// The receiver plays first (accepts, pays the fee); the sender plays once accepted. Both in: winner decided.
	object Play(Member m, int id, int score)
	{
		OfflineRequest r = requests.Find(x => x.id == id && (x.from == m.id || x.to == m.id) && !x.cancelled);
		if (r == null)
			return Err("Challenge request not found");
		if (r.to == m.id)
		{
			if (r.status != 1)
				return Err(r.status == 3 ? "This challenge was rejected" : "You already played this challenge");
			string e = FeeError(m, r.prize);
			if (e != null)
				return Err(e);
			Charge(m, r.prize, -1);
			r.status = 2;
			r.toScore = score;
		}
		else
		{
			if (r.status != 2 || r.fromScore >= 0)
				return Err(r.status == 1 ? "Your competitor hasn't played yet" : r.status == 3 ? "This challenge was rejected" : "You already played this challenge");
			r.fromScore = score;
		}
		m.rewardPoints += RewardPoints(r.prize);
		if (r.fromScore >= 0 && r.toScore >= 0)
		{
			r.winner = r.fromScore > r.toScore ? r.from : r.to;
			Pay(members[r.winner], r.prize);
			AddMatch(r.from, r.fromScore, r.to, r.toScore, r.prize, r.winner == r.from);
			AddMatch(r.to, r.toScore, r.from, r.fromScore, r.prize, r.winner == r.to);
		}
		return Ok();
	}

	// ---- rules and helpers

	static string FeeError(Member m, int prize)
	{
		if (prize != 0 && prize != 1 && prize != 5 && prize != 10 && prize != 20)
			return "Invalid prize";
		if (prize > 0 && m.matchPoints < prize * 60)
			return "Not enough match points";
		if (prize == 0 && m.freePoints < 1)
			return "Not enough energy points";
		return null;
	}

	static void Charge(Member m, int prize, int sign)
	{
		if (prize > 0)
			m.matchPoints += sign * prize * 60;
		else
			m.freePoints += sign;
	}

	static int RewardPoints(int prize)
	{
		return prize > 0 ? prize * 50 : 1;
	}

	static void Pay(Member winner, int prize)
	{
		winner.cash += prize;
		winner.winnings += prize;
	}

	void AddMatch(int mid, int score, int rival, int rivalScore, int prize, bool won)
	{
		matches.Add(new Match { mid = mid, rival = rival, prize = prize, score = score, rivalScore = rivalScore, won = won ? 1 : 0, time = Now() });
	}

	object FriendJson(Member x, bool isFriend)
	{
		return new { member_id = x.id.ToString(), name = x.name, avatar_image = Url(x.avatar), is_friend = isFriend ? "1" : "0" };
	}

	object RequestJson(Member x)
	{
		return new { member_id = x.id.ToString(), name = x.name, avatar_image = Url(x.avatar) };
	}

	object ChallengeJson(OfflineRequest r)
	{
		Member a = members[r.from], b = members[r.to];
		return new
		{
			id = r.id, mid = a.id.ToString(), username = a.name, avatarImage = Url(a.avatar),
			competitorMid = b.id.ToString(), competitorUsername = b.name, competitorAvatarImage = Url(b.avatar),
			prize = r.prize.ToString(), seed = r.seed.ToString(), status = r.status, winnerUsername = r.winner > 0 ? members[r.winner].name : ""
		};
	}

	object HistoryJson(Member m, Match x)
	{
		Member c = members[x.rival];
		return new
		{
			prize = x.prize.ToString(), score = x.score.ToString(), won = x.won, completeDate = x.time.ToString(),
			competitor = new
			{
				mid = c.id.ToString(), name = c.name, avatar_image = Url(c.avatar), countryFlag = Url(c.flag), score = x.rivalScore.ToString(),
				isFriend = m.friends.Contains(c.id) ? "1" : "0", friendRequestSent = friendRequests.Any(q => q[0] == m.id && q[1] == c.id) ? 1 : 0
			}
		};
	}

	static List<T> PageOf<T>(List<T> all, int page, int size, out int next)
	{
		page = Math.Max(1, page);
		size = size > 0 ? size : 8;
		next = page * size < all.Count ? page + 1 : 0;
		return all.Skip((page - 1) * size).Take(size).ToList();
	}

	string Url(string path)
	{
		return path.StartsWith("http") ? path : baseUrl + path;
	}

	static object Ok() { return new { error = "" }; }

	static object Err(string error) { return new { error = error }; }

	static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

	static string Arg(Dictionary<string, string> f, string key)
	{
		string v;
		return f.TryGetValue(key, out v) && v != null ? v : "";
	}

	static int ParseInt(string s)
	{
		int v;
		return int.TryParse(s, out v) ? v : 0;
	}

	static int Int(Dictionary<string, string> f, string key) { return ParseInt(Arg(f, key)); }

	static int[] Ints(Dictionary<string, string> f, string key)
	{
		return Arg(f, key).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(ParseInt).ToArray();
	}
}
