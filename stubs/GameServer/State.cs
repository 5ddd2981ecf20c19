// Stand-in for the game's server: the players kept in a state file, so a restarted server knows them again.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GameServer
{
	public partial class Game
	{
		private class State
		{
			public List<Player> Players;
			public List<string> Bots;
			public string KingBot;
			public int NextId;
		}

		// The state keeps what the wire shapes leave out ([JsonIgnore], e.g. a gift's expiry time).
		private class StateResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
			{
				JsonProperty property = base.CreateProperty(member, serialization);
				property.Ignored = false;
				return property;
			}
		}

		private static readonly JsonSerializerSettings StateSettings = new JsonSerializerSettings { ContractResolver = new StateResolver() };

		/// <summary>Writes every player (bots included) to path, through a temporary file.</summary>
		public void Save(string path)
		{
			lock (_players)
			{
				var state = new State
				{
					Players = _players.Values.ToList(),
					Bots = _bots.Select(b => b.Key).ToList(),
					KingBot = _kingBot == null ? null : _kingBot.Key,
					NextId = _nextId
				};
				File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(state, StateSettings));
				File.Move(path + ".tmp", path, true);
			}
		}

		/// <summary>Reads the players a previous Save wrote, if the file exists.</summary>
		public void Load(string path)
		{
			if (!File.Exists(path))
			{
				return;
			}
			lock (_players)
			{
				var state = JsonConvert.DeserializeObject<State>(File.ReadAllText(path), StateSettings);
				_players.Clear();
				foreach (Player p in state.Players)
				{
					_players[p.Key] = p;
				}
				_bots.Clear();
				_bots.AddRange(state.Bots.Select(Find).Where(b => b != null));
				_kingBot = Find(state.KingBot);
				_nextId = state.NextId;
			}
		}
	}
}
