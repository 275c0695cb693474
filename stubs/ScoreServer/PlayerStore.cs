// Stands in for the game's score server: the players' table, kept in memory and in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace ScoreServer
{
    /// <summary>
    /// The players in sign-up order, saved whole to players.json in the data folder after every
    /// change and read back at start. Names and keys match regardless of case.
    /// </summary>
    public sealed class PlayerStore
    {
        private const string KeyAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const int KeyLength = 12;

        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { WriteIndented = true };

        private readonly string _file;
        private readonly List<PlayerRecord> _players;

        /// <summary>Opens the store in the data folder, creating the folder when missing.</summary>
        public PlayerStore(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            _file = Path.Combine(dataFolder, "players.json");
            _players = File.Exists(_file)
                ? JsonSerializer.Deserialize<List<PlayerRecord>>(File.ReadAllText(_file)) ?? new List<PlayerRecord>()
                : new List<PlayerRecord>();
        }

        /// <summary>Every player, in sign-up order.</summary>
        public IReadOnlyList<PlayerRecord> Players => _players;

        /// <summary>The player of that name, or null.</summary>
        public PlayerRecord FindByName(string username)
        {
            return _players.FirstOrDefault(p => string.Equals(p.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The player holding that key, or null.</summary>
        public PlayerRecord FindByKey(string securityKey)
        {
            return _players.FirstOrDefault(p => string.Equals(p.SecurityKey, securityKey, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Gives the player a new unique key, adds it and saves.</summary>
        public void Add(PlayerRecord player)
        {
            do
            {
                player.SecurityKey = RandomNumberGenerator.GetString(KeyAlphabet, KeyLength);
            }
            while (FindByKey(player.SecurityKey) != null);

            _players.Add(player);
            Save();
        }

        /// <summary>Writes the whole table to the file (through a temp file, so a crash keeps the old one).</summary>
        public void Save()
        {
            var temp = _file + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_players, _jsonOptions));
            File.Move(temp, _file, true);
        }
    }
}
