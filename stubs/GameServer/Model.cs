// Stand-in for the game's server: wire shapes the client parses, the fixed data and a player's state.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	// Enums travel as their names; these are the names the client's enums declare.
	public enum ErrorCode { OK, SessionExpired, InvalidRequest, OutOfSpins, Backoff, PurchaseCancelled, NameAlreadyInUse, PlayerNotEnoughCash, OldGameClient }
	public enum AttackResult { Shield, DamagedItem, DestroyedItem }
	public enum NewsType { Attack, Steal }
	public enum PlayerType { Random, Friend, Revenge, Invite, Me }
	public enum Valuable { Unknown, Cash, Shield, SlotCoin, Spins }

	public class Item
	{
		public bool IsDamaged;
		public int Level;
	}

	public class Island
	{
		public Item Animal = new Item(), Artifact = new Item(), Building = new Item(), Nature = new Item(), Ship = new Item();
		public int Level = 1;

		// Keyed by the client's IslandItemType names, which is how requests name an item.
		public Item Get(string type)
		{
			switch (type)
			{
				case "Animals": return Animal;
				case "Artifacts": return Artifact;
				case "Building": return Building;
				case "Nature": return Nature;
				case "Ships": return Ship;
				default: return null;
			}
		}

		public IEnumerable<Item> Items()
		{
			return new[] { Animal, Artifact, Building, Nature, Ship };
		}
	}

	public class SimplePlayer
	{
		public string Name;
		public long FBID;
		public string SecretKey;
		public PlayerType PlayerType;
		public string PirateAvatar;
		public int RankPoints;
		public string PublicId;
		public int IslandLevel;
		public byte Flag;
	}

	public class ValuableAmount
	{
		public Valuable Valuable;
		public int Amount;
	}

	public class GiftPlayer
	{
		public string PlayerId;
	}

	public class Gift
	{
		public string GiftId;
		public string Status = "New";
		public GiftPlayer From;
		public string Source = "Player";
		public int ExpiresInSecs;
		public List<ValuableAmount> Valuables;
		[JsonIgnore] public DateTime Expires;
	}

	public class CompletedIsland
	{
		public byte IslandIndex;
		public byte UpgradeLevel;
	}

	public class Stats
	{
		public class Counts { public int Blocked, Damaged, Destroyed; }
		public Counts Attacks = new Counts(), Defends = new Counts();
		public int FriendsAttackedAmount, DamageCausedSum, TimesStolen, FoundTalviVo, CashStolenSum, TimesStolenFrom,
			CashStolenFromSum, TimesAlmostStolenFrom, CashFromSlotSum, TotalSlotSpins, CashFromChestSum, TimesChestUnlocked;
		public long GlobalCashSum;
	}

	public class NewsEntry
	{
		public DateTime At = DateTime.UtcNow;
		public NewsType Type;
		public string ByKey;
		public string Item;
		public AttackResult Result;
		public bool Revenge;
		public int Stolen;
	}

	/// <summary>
	/// A wheel attack or raid the player won and has not played yet, with the spin reply that
	/// announced it (sent again as StoredAttackOrSteal at the next login).
	/// </summary>
	public class Pending
	{
		public bool IsSteal;
		public string TargetKey;
		public string[] StealKeys;
		public int[] CashAmounts;
		public int TalviVoIndex;
		public JObject SpinReply;
	}

	public class Player
	{
		public string Key, Token, Udid, Fbid, Name = "", Code, PublicId, Avatar, Language = "en";
		public bool IsBot, PushEnabled = true;
		public byte Flag;
		public int Cash, Spins, TotalSpins, Shields, RankPoints, SlotTokens, FreeSlotSpinsCount, CacheIndex, Sessions;
		public int VideoBonuses, StealHints, VideosWatched, PirateCredits;
		public bool RvSlotSpin, InviteBonusPaid;
		public DateTime Created = DateTime.UtcNow, SpinTick = DateTime.UtcNow, FreeSlotAt = DateTime.UtcNow, BucketAt = DateTime.UtcNow;
		public double Bucket;
		public Island Island = new Island();
		public List<CompletedIsland> Completed = new List<CompletedIsland>();
		public List<string> Avatars = new List<string>();
		public HashSet<string> Friends = new HashSet<string>();
		public Dictionary<string, DateTime> Requests = new Dictionary<string, DateTime>();
		public bool HasNewRequest, HasNewGifts;
		public List<Gift> Gifts = new List<Gift>();
		public HashSet<string> SentGiftTo = new HashSet<string>();
		public HashSet<string> UsedPromoCodes = new HashSet<string>();
		public List<NewsEntry> News = new List<NewsEntry>();
		public List<NewsEntry> Unsent = new List<NewsEntry>();
		public List<string> RevengeKeys = new List<string>();
		public string SentIsland;
		public Pending Pending;
		public Stats Stats = new Stats();
	}

	public class WheelSlot
	{
		public int Id;
		public string Type;
		public int Val;
	}

	public class AvatarInfo
	{
		public string Id, Category;
	}

	public class VideoPrize
	{
		public int PrizeType, Amount;
	}

	public class GiftBox
	{
		public string Id, Title, Description, ImageURL;
		public List<ValuableAmount> Valuables;
	}

	/// <summary>The server's fixed data, read from data.json beside the program.</summary>
	public class Data
	{
		public JObject Variables, Packages, Powerups, ShareGame, BuyChestButton, Promotions;
		public List<WheelSlot> Wheel;
		public double CashGrowth, StealShare;
		public int ShopBasePrice;
		public float ShopPriceStep;
		public int MinGameVersion, StartCash, StartSlotTokens, MaxShields, FreeSlotSpinSeconds, SlotChestPrize;
		public int[] SlotPrizes, CompletedUpgradePrices, CompletedDailyIncome;
		public int AttackDamageGold, AttackDestroyGold, AttackShieldGold, BotStealMin, BotStealMax, BotTalviVoCash;
		public int StealHints, OfferSpinValue, CompletedROIDays, BucketCapDays, AvatarChestPrice, DuplicateCredits, GiftExpiresInSecs;
		public List<VideoPrize> VideoPrizes;
		public Dictionary<string, string> DynamicParameters;
		public List<AvatarInfo> Avatars;
		public string[] StartAvatars, BotNames;
		public List<GiftBox> GiftBoxes;
		/// <summary>Promo codes and the reward each gives (Cash or Spins).</summary>
		public Dictionary<string, ValuableAmount> PromoCodes;

		public int Var(string name)
		{
			return (int)Variables[name];
		}
	}
}
