// Stand-in for the game's server: players kept in memory and the reply to every path the client calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// All players (and the bots that stand in for absent ones) in memory. Handle answers one
	/// request at a time: every reply is computed from the request and the stored state.
	/// </summary>
	public partial class Game
	{
		private delegate ErrorCode Route(Player p, JObject req, JObject res);

		private static readonly JsonSerializer Ser = JsonSerializer.Create(new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			Converters = { new StringEnumConverter() }
		});

		private readonly Data _data;
		private readonly string _baseAddress;
		private readonly Random _rnd = new Random();
		private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
		private readonly List<Player> _bots = new List<Player>();
		private readonly Dictionary<string, Route> _routes = new Dictionary<string, Route>();
		private Player _kingBot;
		private int _nextId = 100000;

		/// <summary>Login's dynamic parameters (name → value), from data.json; tests may change them.</summary>
		public readonly Dictionary<string, string> DynamicParameters;
		/// <summary>The promotion (a name in data.json's Promotions) offered at login: the GAME_SERVER_PROMOTION setting; tests may set it.</summary>
		public string Promotion = Environment.GetEnvironmentVariable("GAME_SERVER_PROMOTION");
		/// <summary>How many video claims still answer Backoff (0: none), for the client's retry rule.</summary>
		public int VideoBackoffs;
		/// <summary>Analytics, error reports and support mails the client posted ("sqs/..." and "mail/..." paths with their bodies).</summary>
		public readonly List<string> Reports = new List<string>();

		public Data Data { get { return _data; } }
		/// <summary>Called with each new (not bot) player before its first reply; tests may set its state.</summary>
		public Action<Player> NewPlayerMade;

		public Game(Data data, string baseAddress)
		{
			_data = data;
			_baseAddress = baseAddress;
			DynamicParameters = new Dictionary<string, string>(data.DynamicParameters ?? new Dictionary<string, string>());
			// The GAME_SERVER_VARIABLES setting (a JSON object) overrides data.json's variables, e.g. {"completed_island_unlock_level": 1}.
			var variables = Environment.GetEnvironmentVariable("GAME_SERVER_VARIABLES");
			if (!string.IsNullOrEmpty(variables))
			{
				_data.Variables.Merge(JObject.Parse(variables));
			}
			_routes["v3.3/spin/wheel"] = _routes["v3.3/spin/wheelLegacy"] = SpinWheel;
			_routes["v3.2/attack/random"] = (p, q, r) => Attack(p, q, r, Find(p.Pending == null ? null : p.Pending.TargetKey), false);
			_routes["v4.0/attack/friend"] = (p, q, r) => Attack(p, q, r, Find((string)q["PlayerId"]), false);
			_routes["v3.2/attack/revenge"] = (p, q, r) => Attack(p, q, r, At(p.RevengeKeys, q["RevengeIndex"]), true);
			_routes["v3.2/attack/steal"] = Steal;
			_routes["v3.2/island/view/revenge"] = (p, q, r) => View(At(p.RevengeKeys, q["RevengeIndex"]), r);
			_routes["v4.0/island/view"] = (p, q, r) => View(Find((string)q["PlayerId"]), r);
			_routes["v3.2/island/view/news"] = (p, q, r) => View(At(NewestFirst(p).Select(n => n.ByKey).ToList(), q["NewsIndex"]), r);
			_routes["v3.2/island/upgrade"] = (p, q, r) => Build(p, q, r, false);
			_routes["v3.2/island/repair"] = (p, q, r) => Build(p, q, r, true);
			_routes["v3.3/island/finish"] = FinishIsland;
			_routes["v3.2/island/completed/upgrade"] = UpgradeCompleted;
			_routes["v3.2/island/completed/claim"] = ClaimCompleted;
			_routes["v3.2/spin/slot"] = SpinSlot;
			_routes["v3.2/spin/slot/get"] = (p, q, r) => { r["HasFreeSpin"] = DateTime.UtcNow >= p.FreeSlotAt; r["SlotSpinTokens"] = p.SlotTokens; return ErrorCode.OK; };
			_routes["v3.2/slot/chest"] = OpenChest;
			_routes["v3.2/appstore"] = _routes["v3.2/googlestore"] = _routes["v3.2/shop/info"] = Purchase;
			_routes["v3.2/facebook/purchase/init"] = _routes["v3.2/facebook/purchase/status"] = Purchase;
			_routes["v3.4/mypirates/get"] = GetAvatars;
			_routes["v3.4/mypirates/set"] = SetAvatar;
			_routes["v3.4/mypirates/buychest"] = BuyChest;
			_routes["v3.5/incentivized/video/claimbonus"] = ClaimVideoBonus;
			_routes["v3.5/incentivized/video/getStealHint"] = StealHint;
			_routes["v4.0/leaderboards/get"] = Leaderboards;
			_routes["v3.6/powerups/getItems"] = (p, q, r) => { r.Merge(_data.Powerups.DeepClone()); return ErrorCode.OK; };
			_routes["v3.5/set/language"] = (p, q, r) => { p.Language = (string)q["Language"] ?? p.Language; return Language(p, r); };
			_routes["v3.5/get/language"] = (p, q, r) => Language(p, r);
			_routes["v3.3/change/attributiondata"] = (p, q, r) => { r["AppsFlyerID"] = q["AppsFlyerID"]; r["AttributionData"] = new JArray(); r["IsOrganic"] = true; return ErrorCode.OK; };
			_routes["v3.2/change/name"] = ChangeName;
			_routes["v3.2/change/settings"] = (p, q, r) => { byte.TryParse((string)q["NewFlag"], out p.Flag); return ErrorCode.OK; };
			_routes["v3.2/change/notification"] = (p, q, r) => { p.PushEnabled = (string)q["IsEnabled"] == "True"; return ErrorCode.OK; };
			_routes["v3.2/change/referral"] = (p, q, r) => ErrorCode.OK;
			_routes["v3.2/invite/complete"] = (p, q, r) =>
			{
				// Inviting every Facebook friend pays the full invite bonus once.
				if (!p.InviteBonusPaid)
				{
					p.InviteBonusPaid = true;
					p.Spins += _data.Var("invite_all_spins_amount_bonus");
				}
				return ErrorCode.OK;
			};
			_routes["v3.2/stats/get"] = (p, q, r) => { r["Statistics"] = J(p.Stats); return ErrorCode.OK; };
			_routes["v3.2/cheat"] = (p, q, r) => { p.SlotTokens += 3; return ErrorCode.OK; };
			_routes["v4.0/friendsConnector/getFriends"] = GetFriends;
			_routes["v4.0/friendsConnector/getPlayerByCode"] = GetPlayerByCode;
			_routes["v4.0/friendsConnector/getFriendRequests"] = GetFriendRequests;
			_routes["v4.0/friendsConnector/sendFriendRequest"] = SendFriendRequest;
			_routes["v4.0/friendsConnector/DeclineFriendRequest"] = (p, q, r) => p.Requests.Remove((string)q["PlayerId"] ?? "") ? ErrorCode.OK : ErrorCode.InvalidRequest;
			_routes["v4.0/friendsConnector/approveFriendRequest"] = ApproveFriendRequest;
			_routes["v4.0/friendsConnector/removeFriend"] = RemoveFriend;
			_routes["v4.0/links/getShareURL"] = (p, q, r) => { r["ShareUrl"] = _baseAddress + "invite/" + p.Code; return ErrorCode.OK; };
			_routes["v3.6/gifting/getGiftData"] = GetGiftData;
			_routes["v3.6/gifting/getGifts"] = GetGifts;
			_routes["v3.6/gifting/sendGiftBox"] = SendGiftBox;
			_routes["v3.6/gifting/claimGift"] = ClaimGift;
			_routes["v3.6/gifting/sendFourthShield"] = SendFourthShield;
		}

		/// <summary>
		/// Answers one request. path is the function part of the URL ("v4.0/login",
		/// "promo/use/KEY/CODE"), body the request's JSON or null. The reply is always JSON.
		/// </summary>
		public string Handle(string path, string body)
		{
			lock (_players)
			{
				JObject res;
				try
				{
					res = Dispatch(path.Trim('/'), body);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + path + ": " + e.Message);
					res = new JObject { ["ErrorCode"] = ErrorCode.InvalidRequest.ToString() };
				}
				return res.ToString(Formatting.None);
			}
		}

		private JObject Dispatch(string path, string body)
		{
			JObject req = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
			if (path == "v4.0/login")
			{
				return Login(req);
			}
			if (path.StartsWith("sqs/", StringComparison.Ordinal) || path.StartsWith("mail/", StringComparison.Ordinal))
			{
				Reports.Add(path + " " + body);
				return new JObject { ["ErrorCode"] = ErrorCode.OK.ToString() };
			}
			Route route;
			Player p;
			if (path.StartsWith("promo/use/", StringComparison.Ordinal))
			{
				// A GET carrying only the secret key and the code.
				string[] parts = path.Split('/');
				p = Find(parts[2]);
				route = (a, b, c) => UsePromoCode(a, parts.Length > 3 ? parts[3] : null, c);
			}
			else
			{
				p = Find((string)req["secretKey"]);
				if (p != null && p.Token != (string)req["sessionToken"])
				{
					p = null;
				}
				if (!_routes.TryGetValue(path, out route))
				{
					route = (a, b, c) => ErrorCode.InvalidRequest;
				}
			}
			if (p == null)
			{
				return new JObject { ["ErrorCode"] = ErrorCode.SessionExpired.ToString() };
			}
			Tick(p);
			int cash = p.Cash;
			var res = new JObject();
			res["ErrorCode"] = route(p, req, res).ToString();
			// Total cash in the statistics: all the cash the player has gained.
			p.Stats.GlobalCashSum += Math.Max(0, p.Cash - cash);
			AddCommon(p, res, false);
			return res;
		}

		#region Login and common reply fields

		private JObject Login(JObject req)
		{
			if ((int?)req["GameVersion"] < _data.MinGameVersion)
			{
				// A client older than the server supports is told to update.
				return new JObject { ["ErrorCode"] = ErrorCode.OldGameClient.ToString() };
			}
			string udid = Blank((string)req["UDID"]), fbid = Blank((string)req["FBID"]);
			var real = _players.Values.Where(q => !q.IsBot).ToList();
			Player p = fbid == null ? null : real.FirstOrDefault(q => q.Fbid == fbid);
			bool fbBonus = false;
			if (p == null && udid != null)
			{
				p = real.FirstOrDefault(q => q.Udid == udid && q.Fbid == null);
				if (p != null && fbid != null)
				{
					// First Facebook sign-in of a device player: the account is connected.
					p.Fbid = fbid;
					p.Cash += _data.Var("fb_connect_cash_bonus");
					p.Stats.GlobalCashSum += _data.Var("fb_connect_cash_bonus");
					p.Spins += _data.Var("fb_connect_spin_bonus");
					fbBonus = true;
				}
			}
			if (p == null)
			{
				p = NewPlayer(false);
				p.Udid = udid;
				p.Fbid = fbid;
				NewPlayerMade?.Invoke(p);
			}
			if (p.Name == "" && fbid != null)
			{
				p.Name = (string)req["FBName"] ?? "";
			}
			// A login again keeps the player's session: the client's earlier objects (e.g. GiftDataManager's CKMClient) stay in use.
			p.Token = p.Token ?? Guid.NewGuid().ToString("N");
			p.Sessions++;
			p.Language = (string)req["Language"] ?? p.Language;
			Tick(p);
			var now = DateTime.UtcNow;
			var res = new JObject
			{
				["ErrorCode"] = ErrorCode.OK.ToString(),
				["Key"] = p.Key,
				["SessionToken"] = p.Token,
				["ShortCode"] = p.Code,
				["GeneratedName"] = _data.BotNames[_rnd.Next(_data.BotNames.Length)],
				["PlayerMetaData"] = J(Simple(p, PlayerType.Me)),
				["ProfileID"] = p.PublicId,
				["JellyId"] = p.PublicId,
				["IP"] = "127.0.0.1",
				["TestID"] = "",
				["SessionNumber"] = p.Sessions,
				["CreatedDateUnformatted"] = p.Created.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
				["IsConnectedToFacebook"] = p.Fbid != null,
				["DidReceiveFBBonus"] = fbBonus,
				["IsPushEnabled"] = p.PushEnabled,
				["IsLocalPushEnabled"] = p.PushEnabled,
				["WEEnabled"] = true,
				["PremiumStoreSaleType"] = "None",
				["Variables"] = _data.Variables.DeepClone(),
				["WorldVersions"] = new JArray(),
				["WheelEconomy"] = Economy(p.Island.Level),
				["IslandShopPrice"] = ShopPrices(p.Island.Level),
				["Statistics"] = J(p.Stats),
				["DynamicParameters"] = new JArray(DynamicParameters.Select(d => new JObject { ["Name"] = d.Key, ["Value"] = d.Value })),
				["AttributionData"] = new JArray(),
				["SlotSpinTokens"] = p.SlotTokens,
				["HasFreeSlotSpin"] = now >= p.FreeSlotAt,
				["NextFreeSlotSpinSeconds"] = Math.Max(0, (int)(p.FreeSlotAt - now).TotalSeconds),
				["FreeSlotSpinsCount"] = p.FreeSlotSpinsCount,
				["RemainingVideoBonuses"] = p.VideoBonuses,
				["RemainingWoodenChestBonuses"] = p.VideoBonuses,
				["RemainingOutOfSpinsWoodenChestBonuses"] = p.VideoBonuses,
				["RemainingSlotWoodenChestBonuses"] = p.VideoBonuses,
				["RemainingStealHintRVCap"] = p.StealHints,
				["IncentivizedOfferSpinValue"] = _data.OfferSpinValue,
				["CompletedIslandsROIDays"] = _data.CompletedROIDays,
				["CompletedIslandEconomies"] = new JArray(p.Completed.Select(c => CompletedEconomy(c.IslandIndex))),
				["CompletedIslandsData"] = J(p.Completed),
				["CurrentBucketCashAmount"] = (int)p.Bucket
			};
			res.Merge(_data.Packages.DeepClone());
			// No promotion: an empty one, which the client skips quietly.
			res["PromotionalData"] = new JObject();
			if (!string.IsNullOrEmpty(Promotion) && _data.Promotions != null && _data.Promotions[Promotion] is JObject promo)
			{
				// The promotion's popup and nav icon; their image paths are this server's.
				promo = (JObject)promo.DeepClone();
				foreach (var url in promo.Descendants().OfType<JProperty>().Where(u => u.Name.EndsWith("URL", StringComparison.Ordinal)).ToList())
				{
					url.Value = _baseAddress + (string)url.Value;
				}
				res.Merge(promo);
			}
			// The game's share link is this server's invite page of the player, as getShareURL answers.
			res["Variables"]["share_game_link"] = _baseAddress + "invite/" + p.Code;
			if (p.Pending != null)
			{
				res["StoredAttackOrSteal"] = p.Pending.SpinReply.DeepClone();
			}
			AddCommon(p, res, true);
			return res;
		}

		/// <summary>The fields every reply carries: state, the island when it changed, spin timer and news not yet delivered.</summary>
		private void AddCommon(Player p, JObject res, bool allNews)
		{
			var king = TalviVo(p);
			p.CacheIndex++;
			res["PlayerState"] = new JObject
			{
				["Cash"] = p.Cash,
				["Spins"] = p.Spins,
				["TotalSpins"] = p.TotalSpins,
				["Shields"] = p.Shields,
				["RankPoints"] = p.RankPoints,
				["TalviVo"] = J(Simple(king, PlayerType.Random)),
				["TalviVoCash"] = king.Cash,
				["CacheIndex"] = p.CacheIndex,
				["HasNewGifts"] = p.HasNewGifts,
				["HasNewFriendRequest"] = p.HasNewRequest
			};
			// The island goes out at login and whenever it differs from the one this player's client was last sent.
			string island = J(p.Island).ToString();
			if (allNews || island != p.SentIsland)
			{
				res["Island"] = J(p.Island);
				p.SentIsland = island;
			}
			int tick = _data.Var("spin_tick_duration_seconds");
			res["NextSpinClaimSeconds"] = Math.Max(1, tick - (int)(DateTime.UtcNow - p.SpinTick).TotalSeconds);
			IEnumerable<NewsEntry> news = allNews ? NewestFirst(p) : p.Unsent;
			res["News"] = new JArray(news.Select(NewsJson));
			p.Unsent.Clear();
		}

		/// <summary>Spin regeneration, the completed islands' bucket, and bot upkeep, up to now.</summary>
		private void Tick(Player p)
		{
			var now = DateTime.UtcNow;
			int max = _data.Var("max_spins"), tick = _data.Var("spin_tick_duration_seconds");
			if (p.Spins >= max)
			{
				p.SpinTick = now;
			}
			else
			{
				int ticks = (int)((now - p.SpinTick).TotalSeconds / tick);
				if (ticks > 0)
				{
					p.Spins = Math.Min(max, p.Spins + ticks * _data.Var("spin_tick_amount"));
					p.SpinTick = p.SpinTick.AddSeconds(ticks * tick);
				}
			}
			double perDay = p.Completed.Sum(c => Income(c));
			p.Bucket = Math.Min(p.Bucket + perDay * (now - p.BucketAt).TotalDays, perDay * _data.BucketCapDays);
			p.BucketAt = now;
		}

		#endregion

		#region Wheel, attack, raid

		private ErrorCode SpinWheel(Player p, JObject req, JObject res)
		{
			if (p.Spins <= 0)
			{
				return ErrorCode.OutOfSpins;
			}
			int wanted = req["ExpectedResult"] != null ? (int)req["ExpectedResult"] : -1;
			WheelSlot slot = Slots(p.Island.Level).FirstOrDefault(s => s.Id == wanted) ?? Slots(p.Island.Level)[_rnd.Next(_data.Wheel.Count)];
			p.Spins--;
			p.TotalSpins++;
			p.Pending = null;
			res["SlotId"] = slot.Id;
			res["DidReceiveFBBonus"] = false;
			switch (slot.Type)
			{
				case "cash":
					p.Cash += slot.Val;
					break;
				case "spins":
					p.Spins += slot.Val;
					break;
				case "shield":
					p.Shields = Math.Min(_data.MaxShields, p.Shields + 1);
					break;
				case "attack":
					var target = RandomTarget(p, null, true);
					p.Pending = new Pending { TargetKey = target.Key };
					res["RandomAttackTarget"] = J(Simple(target, PlayerType.Random));
					res["RandomAttackIsland"] = J(target.Island);
					p.RevengeKeys = NewestFirst(p).Select(n => n.ByKey).Where(k => Find(k) != null && HasItemToAttack(Find(k))).Distinct().Take(5).ToList();
					res["RevengeList"] = new JArray(p.RevengeKeys.Select(k => J(Simple(Find(k), PlayerType.Revenge))));
					break;
				case "steal":
					var pending = new Pending { IsSteal = true, StealKeys = new string[3], CashAmounts = new int[3], TalviVoIndex = _rnd.Next(3) };
					var taken = new List<Player> { TalviVo(p) };
					while (taken.Count < 3)
					{
						taken.Add(RandomTarget(p, taken, false));
					}
					(taken[0], taken[pending.TalviVoIndex]) = (taken[pending.TalviVoIndex], taken[0]);
					for (int i = 0; i < 3; i++)
					{
						pending.StealKeys[i] = taken[i].Key;
						// The Cash King's island holds his whole pot; the client calls a smaller take an interrupted raid.
						pending.CashAmounts[i] = i == pending.TalviVoIndex ? taken[i].Cash : Round100((int)(taken[i].Cash * _data.StealShare));
					}
					p.Pending = pending;
					res["StealIslands"] = new JArray(taken.Select(q => J(q.Island)));
					break;
			}
			if (p.Pending != null)
			{
				p.Pending.SpinReply = (JObject)res.DeepClone();
				p.Pending.SpinReply["ErrorCode"] = ErrorCode.OK.ToString();
			}
			return ErrorCode.OK;
		}

		private ErrorCode Attack(Player p, JObject req, JObject res, Player target, bool revenge)
		{
			var itemType = (string)req["ItemType"];
			Item item = target == null ? null : target.Island.Get(itemType);
			if (p.Pending == null || p.Pending.IsSteal || item == null || target == p)
			{
				return ErrorCode.InvalidRequest;
			}
			p.Pending = null;
			AttackResult result;
			int gold;
			if (target.Shields > 0)
			{
				target.Shields--;
				result = AttackResult.Shield;
				gold = _data.AttackShieldGold;
				p.Stats.Attacks.Blocked++;
				target.Stats.Defends.Blocked++;
			}
			else if (item.IsDamaged && item.Level > 0)
			{
				item.Level--;
				item.IsDamaged = false;
				result = AttackResult.DestroyedItem;
				gold = _data.AttackDestroyGold;
				p.Stats.Attacks.Destroyed++;
				target.Stats.Defends.Destroyed++;
			}
			else
			{
				item.IsDamaged = item.Level > 0;
				result = AttackResult.DamagedItem;
				gold = _data.AttackDamageGold;
				p.Stats.Attacks.Damaged++;
				target.Stats.Defends.Damaged++;
			}
			gold = Scale(gold, p.Island.Level);
			p.Cash += gold;
			p.Stats.DamageCausedSum += gold;
			if (p.Friends.Contains(target.Key))
			{
				p.Stats.FriendsAttackedAmount++;
			}
			AddNews(target, new NewsEntry { Type = NewsType.Attack, ByKey = p.Key, Item = itemType, Result = result, Revenge = revenge });
			res["Result"] = result.ToString();
			res["GoldGained"] = gold;
			res["PublicID"] = target.PublicId;
			return ErrorCode.OK;
		}

		private ErrorCode Steal(Player p, JObject req, JObject res)
		{
			Pending pending = p.Pending;
			int index = req["StealIndex"] != null ? (int)req["StealIndex"] : -1;
			if (pending == null || !pending.IsSteal || index < 0 || index > 2)
			{
				return ErrorCode.InvalidRequest;
			}
			p.Pending = null;
			Player[] victims = pending.StealKeys.Select(Find).ToArray();
			Player victim = victims[index];
			int amount = Math.Min(pending.CashAmounts[index], victim.Cash);
			victim.Cash -= amount;
			p.Cash += amount;
			p.Stats.TimesStolen++;
			p.Stats.CashStolenSum += amount;
			victim.Stats.TimesStolenFrom++;
			victim.Stats.CashStolenFromSum += amount;
			if (index == pending.TalviVoIndex)
			{
				p.Stats.FoundTalviVo++;
			}
			if (victim.IsBot && victim.Cash < _data.BotStealMin)
			{
				victim.Cash = victim == _kingBot ? _data.BotTalviVoCash : _rnd.Next(_data.BotStealMin, _data.BotStealMax) * 4;
			}
			AddNews(victim, new NewsEntry { Type = NewsType.Steal, ByKey = p.Key, Stolen = amount });
			res["IslandIdentities"] = new JArray(victims.Select(v => J(Simple(v, PlayerType.Random))));
			res["CashAmounts"] = new JArray(pending.CashAmounts);
			res["StolenAmount"] = amount;
			res["TalviVoIndex"] = pending.TalviVoIndex;
			res["PublicID"] = victim.PublicId;
			return ErrorCode.OK;
		}

		private ErrorCode View(Player target, JObject res)
		{
			if (target == null)
			{
				return ErrorCode.InvalidRequest;
			}
			res["WantedIsland"] = J(target.Island);
			res["PlayerRankPoints"] = target.RankPoints;
			return ErrorCode.OK;
		}

		/// <summary>Another real player if there is one (not in except; for an attack, one with an item to attack), else one of a few bots.</summary>
		private Player RandomTarget(Player p, List<Player> except, bool attack)
		{
			var others = _players.Values.Where(q => !q.IsBot && q != p && (except == null || !except.Contains(q))
				&& (!attack || HasItemToAttack(q))).ToList();
			if (others.Count > 0)
			{
				return others[_rnd.Next(others.Count)];
			}
			var bots = _bots.Where(b => except == null || !except.Contains(b)).ToList();
			if (bots.Count > 0 && (_bots.Count >= 6 || _rnd.Next(2) == 0))
			{
				return bots[_rnd.Next(bots.Count)];
			}
			var bot = NewBot(p.Island.Level, _rnd.Next(_data.BotStealMin, _data.BotStealMax) * 4);
			_bots.Add(bot);
			return bot;
		}

		private static bool HasItemToAttack(Player q)
		{
			return q.Island.Items().Any(i => i.Level > 0);
		}

		/// <summary>The cash king shown in the top bar: the richest other player, or a rich bot.</summary>
		private Player TalviVo(Player p)
		{
			_kingBot = _kingBot ?? NewBot(p.Island.Level, _data.BotTalviVoCash);
			return _players.Values.Where(q => (!q.IsBot || q == _kingBot) && q != p).OrderByDescending(q => q.Cash).First();
		}

		private void AddNews(Player victim, NewsEntry news)
		{
			if (victim.IsBot)
			{
				return;
			}
			victim.News.Add(news);
			victim.Unsent.Add(news);
			if (victim.News.Count > 30)
			{
				victim.News.RemoveAt(0);
			}
		}

		private static IEnumerable<NewsEntry> NewestFirst(Player p)
		{
			return Enumerable.Reverse(p.News);
		}

		private JObject NewsJson(NewsEntry n)
		{
			var o = new JObject
			{
				["Type"] = n.Type.ToString(),
				["SecondsAgo"] = (int)(DateTime.UtcNow - n.At).TotalSeconds
			};
			Player by = Find(n.ByKey);
			if (by != null)
			{
				o["ByWhom"] = J(Simple(by, PlayerType.Revenge));
			}
			if (n.Type == NewsType.Attack)
			{
				var data = new JObject { ["AttackedItem"] = n.Item, ["Result"] = n.Result.ToString() };
				if (n.Revenge)
				{
					data["Type"] = "Revenge";
				}
				o["AttackData"] = data;
			}
			else
			{
				o["StealData"] = new JObject { ["StolenAmount"] = n.Stolen };
			}
			return o;
		}

		#endregion

		#region Island

		private ErrorCode Build(Player p, JObject req, JObject res, bool repair)
		{
			Item item = p.Island.Get((string)req["ItemType"]);
			if (item == null || (repair ? !item.IsDamaged || item.Level == 0 : item.IsDamaged || item.Level >= 5))
			{
				return ErrorCode.InvalidRequest;
			}
			int price = repair ? ItemPrice(p.Island.Level, item.Level) / 2 : ItemPrice(p.Island.Level, item.Level + 1);
			if (p.Cash < price)
			{
				return ErrorCode.PlayerNotEnoughCash;
			}
			p.Cash -= price;
			if (repair)
			{
				item.IsDamaged = false;
			}
			else
			{
				item.Level++;
				p.RankPoints++;
			}
			res["CashSpent"] = price;
			return ErrorCode.OK;
		}

		private ErrorCode FinishIsland(Player p, JObject req, JObject res)
		{
			if (p.Island.Items().Any(i => i.Level < 5 || i.IsDamaged))
			{
				return ErrorCode.InvalidRequest;
			}
			int done = p.Island.Level;
			p.Completed.Add(new CompletedIsland { IslandIndex = (byte)done });
			p.Island = new Island { Level = done + 1 };
			p.RankPoints += 5;
			int reward = _data.Var("finish_island_reward_amount");
			if (((string)_data.Variables["finish_island_reward_type"]).ToLowerInvariant() == "cash")
			{
				p.Cash += reward;
			}
			else
			{
				p.Spins += reward;
			}
			res["NewIslandShopPrice"] = ShopPrices(done + 1);
			res["PreviousCompletedIslandEconomy"] = CompletedEconomy(done);
			res["WheelEconomy"] = Economy(done + 1);
			return ErrorCode.OK;
		}

		private ErrorCode UpgradeCompleted(Player p, JObject req, JObject res)
		{
			int index = req["islandIndex"] != null ? (int)req["islandIndex"] : -1;
			CompletedIsland island = p.Completed.FirstOrDefault(c => c.IslandIndex == index);
			if (island == null || island.UpgradeLevel >= _data.CompletedUpgradePrices.Length)
			{
				return ErrorCode.InvalidRequest;
			}
			int price = Scale(_data.CompletedUpgradePrices[island.UpgradeLevel], index);
			if (p.Cash < price)
			{
				return ErrorCode.PlayerNotEnoughCash;
			}
			p.Cash -= price;
			island.UpgradeLevel++;
			res["CurrentBucketCashAmount"] = (int)p.Bucket;
			return ErrorCode.OK;
		}

		private ErrorCode ClaimCompleted(Player p, JObject req, JObject res)
		{
			int amount = (int)p.Bucket;
			p.Cash += amount;
			p.Bucket -= amount;
			res["ClaimAmount"] = amount;
			res["NewBucketAmount"] = (int)p.Bucket;
			return ErrorCode.OK;
		}

		/// <summary>The client's own price rule: base·(1+step·(level−1)), rounded, cut to hundreds.</summary>
		private int ItemPrice(int islandLevel, int itemLevel)
		{
			int basePrice = Scale(_data.ShopBasePrice, islandLevel);
			float value = basePrice * (1 + _data.ShopPriceStep * (itemLevel - 1));
			return Round100((int)Math.Round(value));
		}

		private JObject ShopPrices(int islandLevel)
		{
			// The same price for all five items, so the client's item order does not matter.
			return new JObject
			{
				["BasePrices"] = new JArray(Enumerable.Repeat(Scale(_data.ShopBasePrice, islandLevel), 5)),
				["PriceSteps"] = new JArray(Enumerable.Repeat(_data.ShopPriceStep, 5))
			};
		}

		private JObject CompletedEconomy(int islandIndex)
		{
			return new JObject
			{
				["IslandIndex"] = islandIndex,
				["UpgradePrices"] = new JArray(_data.CompletedUpgradePrices.Select(v => Scale(v, islandIndex))),
				["DailyIncome"] = new JArray(_data.CompletedDailyIncome.Select(v => Scale(v, islandIndex)))
			};
		}

		private int Income(CompletedIsland c)
		{
			int[] income = _data.CompletedDailyIncome;
			return Scale(income[Math.Min(c.UpgradeLevel, income.Length - 1)], c.IslandIndex);
		}

		private List<WheelSlot> Slots(int islandLevel)
		{
			return _data.Wheel.Select(s => new WheelSlot { Id = s.Id, Type = s.Type, Val = s.Type == "cash" ? Scale(s.Val, islandLevel) : s.Val }).ToList();
		}

		private JObject Economy(int islandLevel)
		{
			return new JObject { ["Slots"] = J(Slots(islandLevel)) };
		}

		#endregion

		#region Slot machine, chest, videos, store, avatars

		private ErrorCode SpinSlot(Player p, JObject req, JObject res)
		{
			var now = DateTime.UtcNow;
			if (now >= p.FreeSlotAt)
			{
				p.FreeSlotAt = now.AddSeconds(_data.FreeSlotSpinSeconds);
			}
			else if (p.SlotTokens > 0)
			{
				p.SlotTokens--;
			}
			else if (p.RvSlotSpin)
			{
				p.RvSlotSpin = false;
			}
			else
			{
				return ErrorCode.InvalidRequest;
			}
			// Smaller wins come up more often.
			int win = Math.Min(_rnd.Next(_data.SlotPrizes.Length), _rnd.Next(_data.SlotPrizes.Length));
			int won = Scale(_data.SlotPrizes[win], p.Island.Level);
			p.Cash += won;
			p.FreeSlotSpinsCount++;
			p.Stats.TotalSlotSpins++;
			p.Stats.CashFromSlotSum += won;
			res["Result"] = "Win" + (win + 1);
			res["WonAmount"] = won;
			res["SlotSpinTokens"] = p.SlotTokens;
			res["FreeSlotSpinsCount"] = p.FreeSlotSpinsCount;
			return ErrorCode.OK;
		}

		private ErrorCode OpenChest(Player p, JObject req, JObject res)
		{
			if (p.FreeSlotSpinsCount < _data.Var("slot_treasure_open_free_spin_amount"))
			{
				return ErrorCode.InvalidRequest;
			}
			int won = Scale(_data.SlotChestPrize, p.Island.Level);
			p.FreeSlotSpinsCount = 0;
			p.Cash += won;
			p.Stats.TimesChestUnlocked++;
			p.Stats.CashFromChestSum += won;
			res["WonAmount"] = won;
			return ErrorCode.OK;
		}

		private ErrorCode ClaimVideoBonus(Player p, JObject req, JObject res)
		{
			if (VideoBackoffs > 0)
			{
				VideoBackoffs--;
				return ErrorCode.Backoff;
			}
			if (p.VideoBonuses <= 0)
			{
				return ErrorCode.InvalidRequest;
			}
			p.VideoBonuses--;
			p.VideosWatched++;
			p.RvSlotSpin = true; // the daily-bonus placement follows its video with a slot spin
			// The spin bottle's video (placement 6) gives the offer's spins; the others the prizes in turn.
			VideoPrize prize = (int?)req["PlacementType"] == 6 ? new VideoPrize { PrizeType = 2, Amount = _data.OfferSpinValue }
				: _data.VideoPrizes[(p.VideosWatched - 1) % _data.VideoPrizes.Count];
			int amount = prize.PrizeType == 1 ? Scale(prize.Amount, p.Island.Level) : prize.Amount;
			switch (prize.PrizeType)
			{
				case 1: p.Cash += amount; break;
				case 2: p.Spins += amount; break;
				case 4: p.Shields = Math.Min(_data.MaxShields, p.Shields + amount); break;
				case 5: p.SlotTokens += amount; break;
			}
			JToken placement = req["PlacementType"];
			res["Prize"] = new JObject { ["PrizeType"] = prize.PrizeType, ["Amount"] = amount, ["TotalReceived"] = 1 };
			res["RemainingVideoBonuses"] = p.VideoBonuses;
			res["TotalVideosWatched"] = p.VideosWatched;
			res["PlacementType"] = placement != null && placement.Type == JTokenType.Integer ? (int)placement : 0;
			res["AdProvider"] = "StandIn";
			return ErrorCode.OK;
		}

		private ErrorCode StealHint(Player p, JObject req, JObject res)
		{
			if (p.Pending == null || !p.Pending.IsSteal || p.StealHints <= 0)
			{
				return ErrorCode.InvalidRequest;
			}
			p.StealHints--;
			int index = (p.Pending.TalviVoIndex + 1 + _rnd.Next(2)) % 3;
			res["RemainingStealHintRVCap"] = p.StealHints;
			res["StealHint"] = new JObject { ["IslandIndex"] = index };
			res["AdProvider"] = "StandIn";
			return ErrorCode.OK;
		}

		private ErrorCode Purchase(Player p, JObject req, JObject res)
		{
			// Store purchases are never credited here.
			res["PremiumItemId"] = req["ItemId"] ?? req["PremiumItemId"];
			res["Result"] = "cancelled";
			return ErrorCode.PurchaseCancelled;
		}

		private ErrorCode GetAvatars(Player p, JObject req, JObject res)
		{
			bool hasAll = _data.Avatars.All(a => p.Avatars.Contains(a.Id));
			res["Avatars"] = new JArray(_data.Avatars.Select(a => new JObject
			{
				["Id"] = a.Id,
				["Category"] = a.Category,
				["BelongsToUser"] = p.Avatars.Contains(a.Id),
				["Version"] = 1
			}));
			res["BuyChestButton"] = _data.BuyChestButton.DeepClone();
			res["HasAllPirates"] = hasAll;
			res["CanBuyChest"] = !hasAll;
			res["PirateCreditsAmount"] = p.PirateCredits;
			return ErrorCode.OK;
		}

		private ErrorCode SetAvatar(Player p, JObject req, JObject res)
		{
			var id = (string)req["PirateAvatar"];
			if (id == null || !p.Avatars.Contains(id))
			{
				return ErrorCode.InvalidRequest;
			}
			p.Avatar = id;
			res["PirateAvatar"] = id;
			return ErrorCode.OK;
		}

		private ErrorCode BuyChest(Player p, JObject req, JObject res)
		{
			if (p.Cash < _data.AvatarChestPrice)
			{
				return ErrorCode.PlayerNotEnoughCash;
			}
			p.Cash -= _data.AvatarChestPrice;
			// A chest holds a pirate the player lacks; only a player who has them all gets a duplicate.
			List<AvatarInfo> lacking = _data.Avatars.Where(a => !p.Avatars.Contains(a.Id)).ToList();
			List<AvatarInfo> pool = lacking.Count > 0 ? lacking : _data.Avatars;
			AvatarInfo avatar = pool[_rnd.Next(pool.Count)];
			bool isNew = !p.Avatars.Contains(avatar.Id);
			int credit = isNew ? 0 : _data.DuplicateCredits;
			if (isNew)
			{
				p.Avatars.Add(avatar.Id);
			}
			p.PirateCredits += credit;
			res["IsNew"] = isNew;
			res["Level"] = avatar.Category;
			res["PirateAvatar"] = avatar.Id;
			res["DuplicateAvatarId"] = isNew ? "" : avatar.Id;
			res["Version"] = 1;
			res["ChestID"] = 1;
			res["HasAllPirates"] = _data.Avatars.All(a => p.Avatars.Contains(a.Id));
			res["TotalPirateCredits"] = p.PirateCredits;
			res["PirateCreditsAmount"] = p.PirateCredits;
			res["CreditAdded"] = credit;
			res["Origin"] = "Buy";
			return ErrorCode.OK;
		}

		#endregion

		#region Account, leaderboard, language

		private ErrorCode ChangeName(Player p, JObject req, JObject res)
		{
			string name = ((string)req["NewName"] ?? "").Trim();
			if (name == "")
			{
				return ErrorCode.InvalidRequest;
			}
			if (_players.Values.Any(q => q != p && !q.IsBot && string.Equals(q.Name, name, StringComparison.OrdinalIgnoreCase)))
			{
				return ErrorCode.NameAlreadyInUse;
			}
			p.Name = name;
			return ErrorCode.OK;
		}

		private ErrorCode Leaderboards(Player p, JObject req, JObject res)
		{
			var global = _players.Values.OrderByDescending(q => q.RankPoints).ToList();
			var friends = global.Where(q => q == p || p.Friends.Contains(q.Key)).ToList();
			Func<Player, JToken> entry = q => J(Simple(q, q == p ? PlayerType.Me : p.Friends.Contains(q.Key) ? PlayerType.Friend : PlayerType.Random));
			res["GlobalHighScores"] = new JArray(global.Take(20).Select(entry));
			res["FriendScores"] = new JArray(friends.Select(entry));
			res["LeaderboardPosition"] = new JObject { ["GlobalPosition"] = global.IndexOf(p) + 1, ["FriendsPosition"] = friends.IndexOf(p) + 1 };
			return ErrorCode.OK;
		}

		/// <summary>A known promo code credits its reward once to each player; a used or unknown code is refused.</summary>
		private ErrorCode UsePromoCode(Player p, string code, JObject res)
		{
			ValuableAmount reward;
			if (code == null || !_data.PromoCodes.TryGetValue(code, out reward) || !p.UsedPromoCodes.Add(code))
			{
				return ErrorCode.InvalidRequest;
			}
			switch (reward.Valuable)
			{
				case Valuable.Cash: p.Cash += reward.Amount; break;
				case Valuable.Spins: p.Spins += reward.Amount; break;
			}
			res["PromoType"] = reward.Valuable.ToString();
			res["Amount"] = reward.Amount;
			return ErrorCode.OK;
		}

		private ErrorCode Language(Player p, JObject res)
		{
			res["Language"] = p.Language;
			res["ShareGame"] = _data.ShareGame.DeepClone();
			res["WoodenChest"] = _data.Variables["wooden_chest_client_data"].DeepClone();
			return ErrorCode.OK;
		}

		#endregion

		#region Friends and gifts

		private ErrorCode GetFriends(Player p, JObject req, JObject res)
		{
			res["Status"] = "OK";
			res["Friends"] = new JArray(p.Friends.Select(Find).Where(q => q != null).Select(q => J(Simple(q, PlayerType.Friend))));
			res["LastTimeStamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return ErrorCode.OK;
		}

		private ErrorCode GetPlayerByCode(Player p, JObject req, JObject res)
		{
			string code = ((string)req["PlayerCode"] ?? "").Trim().ToUpperInvariant();
			Player found = _players.Values.FirstOrDefault(q => !q.IsBot && q != p && q.Code == code);
			if (found == null)
			{
				return ErrorCode.InvalidRequest;
			}
			res["InvitedPlayer"] = J(Simple(found, PlayerType.Random));
			return ErrorCode.OK;
		}

		private ErrorCode GetFriendRequests(Player p, JObject req, JObject res)
		{
			res["FriendRequests"] = new JArray(p.Requests.Where(kv => Find(kv.Key) != null).Select(kv => new JObject
			{
				["Friend"] = J(Simple(Find(kv.Key), PlayerType.Random)),
				["IsNew"] = p.HasNewRequest,
				["CreatedDate"] = new DateTimeOffset(kv.Value).ToUnixTimeSeconds()
			}));
			p.HasNewRequest = false;
			return ErrorCode.OK;
		}

		private ErrorCode SendFriendRequest(Player p, JObject req, JObject res)
		{
			Player other = Find((string)req["PlayerId"]);
			if (other == null || other == p || other.IsBot)
			{
				return ErrorCode.InvalidRequest;
			}
			if (p.Requests.Remove(other.Key))
			{
				// Both asked: they are friends now.
				Befriend(p, other);
			}
			else if (!p.Friends.Contains(other.Key))
			{
				other.Requests[p.Key] = DateTime.UtcNow;
				other.HasNewRequest = true;
			}
			return ErrorCode.OK;
		}

		private ErrorCode ApproveFriendRequest(Player p, JObject req, JObject res)
		{
			Player other = Find((string)req["PlayerId"]);
			if (other == null || !p.Requests.Remove(other.Key))
			{
				return ErrorCode.InvalidRequest;
			}
			Befriend(p, other);
			return ErrorCode.OK;
		}

		private ErrorCode RemoveFriend(Player p, JObject req, JObject res)
		{
			Player other = Find((string)req["PlayerId"]);
			if (other == null || !p.Friends.Remove(other.Key))
			{
				return ErrorCode.InvalidRequest;
			}
			other.Friends.Remove(p.Key);
			return ErrorCode.OK;
		}

		private static void Befriend(Player a, Player b)
		{
			a.Friends.Add(b.Key);
			b.Friends.Add(a.Key);
			b.Requests.Remove(a.Key);
		}

		private ErrorCode GetGiftData(Player p, JObject req, JObject res)
		{
			res["GiftBoxes"] = new JArray(_data.GiftBoxes.Select(b => new JObject { ["Id"] = b.Id, ["ImageURL"] = b.ImageURL, ["Title"] = b.Title, ["Description"] = b.Description }));
			res["AlreadySentGiftTo"] = new JArray(p.SentGiftTo.Select(k => J(new GiftPlayer { PlayerId = k })));
			return ErrorCode.OK;
		}

		private ErrorCode GetGifts(Player p, JObject req, JObject res)
		{
			var now = DateTime.UtcNow;
			p.Gifts.RemoveAll(g => g.Expires <= now);
			foreach (Gift gift in p.Gifts)
			{
				gift.ExpiresInSecs = (int)(gift.Expires - now).TotalSeconds;
			}
			res["Gifts"] = J(p.Gifts);
			p.HasNewGifts = false;
			return ErrorCode.OK;
		}

		private ErrorCode SendGiftBox(Player p, JObject req, JObject res)
		{
			GiftBox box = _data.GiftBoxes.FirstOrDefault(b => b.Id == (string)req["GiftBoxId"]);
			if (box == null || !(req["Players"] is JArray players))
			{
				return ErrorCode.InvalidRequest;
			}
			foreach (JToken to in players)
			{
				Player other = Find((string)to["PlayerId"]);
				if (other != null && other != p && !other.IsBot)
				{
					Give(other, p, box.Valuables);
					p.SentGiftTo.Add(other.Key);
				}
			}
			return ErrorCode.OK;
		}

		private ErrorCode SendFourthShield(Player p, JObject req, JObject res)
		{
			Player other = Find((string)req["PlayerId"]);
			if (other == null || other == p || other.IsBot)
			{
				return ErrorCode.InvalidRequest;
			}
			other.Shields = Math.Min(_data.MaxShields, other.Shields + 1);
			return ErrorCode.OK;
		}

		private ErrorCode ClaimGift(Player p, JObject req, JObject res)
		{
			Gift gift = p.Gifts.FirstOrDefault(g => g.GiftId == (string)req["GiftId"]);
			if (gift == null)
			{
				return ErrorCode.InvalidRequest;
			}
			p.Gifts.Remove(gift);
			foreach (ValuableAmount v in gift.Valuables)
			{
				switch (v.Valuable)
				{
					case Valuable.Cash: p.Cash += v.Amount; break;
					case Valuable.Spins: p.Spins += v.Amount; break;
					case Valuable.Shield: p.Shields = Math.Min(_data.MaxShields, p.Shields + v.Amount); break;
					case Valuable.SlotCoin: p.SlotTokens += v.Amount; break;
				}
			}
			res["GiftId"] = gift.GiftId;
			return ErrorCode.OK;
		}

		private void Give(Player to, Player from, List<ValuableAmount> valuables)
		{
			to.Gifts.Add(new Gift
			{
				GiftId = Guid.NewGuid().ToString("N"),
				From = new GiftPlayer { PlayerId = from.Key },
				Valuables = valuables,
				ExpiresInSecs = _data.GiftExpiresInSecs,
				Expires = DateTime.UtcNow.AddSeconds(_data.GiftExpiresInSecs)
			});
			to.HasNewGifts = true;
		}

		#endregion

		#region Helpers

		private Player NewPlayer(bool bot)
		{
			var p = new Player
			{
				IsBot = bot,
				Key = (bot ? "bot-" : "") + Guid.NewGuid().ToString("N"),
				PublicId = (++_nextId).ToString(CultureInfo.InvariantCulture),
				Code = NewCode(),
				Avatar = _data.StartAvatars[0],
				Cash = _data.StartCash,
				Spins = _data.Var("new_player_starting_spins"),
				SlotTokens = _data.StartSlotTokens,
				VideoBonuses = _data.Var("rewarded_videos_limit"),
				StealHints = _data.StealHints
			};
			p.Avatars.AddRange(_data.StartAvatars);
			_players[p.Key] = p;
			return p;
		}

		private Player NewBot(int islandLevel, int cash)
		{
			Player bot = NewPlayer(true);
			string[] free = _data.BotNames.Where(n => !_bots.Any(b => b.Name == n) && (_kingBot == null || _kingBot.Name != n)).ToArray();
			bot.Name = free.Length > 0 ? free[_rnd.Next(free.Length)] : _data.BotNames[_rnd.Next(_data.BotNames.Length)];
			bot.Avatar = _data.Avatars[_rnd.Next(_data.Avatars.Count)].Id;
			bot.Island.Level = islandLevel;
			foreach (Item item in bot.Island.Items())
			{
				item.Level = _rnd.Next(1, 6);
			}
			bot.Shields = _rnd.Next(2);
			bot.Cash = cash;
			bot.RankPoints = bot.Island.Items().Sum(i => i.Level) + 5 * (islandLevel - 1);
			return bot;
		}

		private string NewCode()
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			string code;
			do
			{
				code = new string(Enumerable.Range(0, 6).Select(i => chars[_rnd.Next(chars.Length)]).ToArray());
			}
			while (_players.Values.Any(q => q.Code == code));
			return code;
		}

		private SimplePlayer Simple(Player q, PlayerType type)
		{
			long fbid;
			return new SimplePlayer
			{
				Name = q.Name,
				FBID = long.TryParse(q.Fbid, out fbid) ? fbid : 0,
				SecretKey = q.Key,
				PlayerType = type,
				PirateAvatar = q.Avatar,
				RankPoints = q.RankPoints,
				PublicId = q.PublicId,
				IslandLevel = q.Island.Level,
				Flag = q.Flag
			};
		}

		private Player Find(string key)
		{
			Player p;
			return key != null && _players.TryGetValue(key, out p) ? p : null;
		}

		/// <summary>The player whose key stands at a (decimal string) index of a list, or null.</summary>
		private Player At(List<string> keys, JToken index)
		{
			int i;
			return int.TryParse((string)index, out i) && i >= 0 && i < keys.Count ? Find(keys[i]) : null;
		}

		/// <summary>Cash grows with the island level: value·(1+growth·(level−1)), cut to hundreds.</summary>
		private int Scale(int value, int islandLevel)
		{
			return Round100((int)Math.Round(value * (1 + _data.CashGrowth * (Math.Max(1, islandLevel) - 1))));
		}

		private static int Round100(int value)
		{
			return value - value % 100;
		}

		private static string Blank(string s)
		{
			return string.IsNullOrEmpty(s) ? null : s;
		}

		private static JToken J(object o)
		{
			return o == null ? JValue.CreateNull() : JToken.FromObject(o, Ser);
		}

		#endregion
	}
}
