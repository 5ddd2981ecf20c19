/*
 * Publishes game events to Facebook Open Graph through PirateKingsFacebook. Each populated public
 * Post method builds a one-entry dictionary. Its key names the Open Graph object type, and its
 * value is a URL on the configured server base address that carries the event details as query
 * parameters. Each method then passes that dictionary and an action name to PostOG, which supplies
 * a default callback, logs the entry and forwards the post. Nothing is kept between calls, and the
 * base address is read from configuration again on every post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MideRel;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public static class OpenGraph
    {
        private const string UNFORMATTED_ITEM_ID = "{0}_{1}_{2}";

        /// <summary>
        /// Read from the master configuration on each access, so a changed base address applies to
        /// the next post.
        /// </summary>
        private static string OGURL
        {
            get { return PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.OpenGraphServerBaseAddress; }
        }

        public static void PostIslandAttack(int attackedIslandLevel, IslandItemType attackedItemType, string playerName, AttackResult attackType, string targetName, Action<bool, string, string> callback = null)
        {
            string itemType;
            // Only the three attack outcomes handled below produce a post; any other AttackResult
            // throws here, before PostOG is reached, so the caller gets an exception rather than a
            // silent skip.
            switch (attackType)
            {
                case AttackResult.Shield:
                    itemType = "blocked";
                    break;
                case AttackResult.DamagedItem:
                    itemType = "damaged";
                    break;
                case AttackResult.DestroyedItem:
                    itemType = "destroyed";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("attackType");
            }

            //open graph settings
            var properties = new Dictionary<string, string>
            {
                //HACK They have an action and an "Object type" hardcoded on the site, we are using the object types. 
                //You can then get the parameters by their names from GET action?fields=type
                {"pirate_island_attack", string.Format("{0}?group=pirate_island_attack&item={1}&attacker_name={2}&attacked_item={3}&attacked_name={4}", OGURL, itemType, playerName, attackedItemType, targetName)}
            };

            // The attacked item type reaches the query as its enum member name, because
            // string.Format calls ToString on it.
            PostOG("attack", properties, callback);
        }

        /// <summary>
        /// posts to open graph stealing from another islands
        /// </summary>
        /// <param name="didStealFromTalviVo">if not will open the shared link to android</param>
        /// <param name="playerName">the stealers name</param>
        /// <param name="amount">same amount</param>
        /// <param name="targetFirstName">target (emperor/harem) name</param>
        /// <param name="callback"></param>
        public static void PostIslandSteal(bool didStealFromTalviVo, string playerName, int amount, string targetFirstName, Action<bool, string, string> callback = null)
        {
            // The item parameter is one of two fixed strings chosen by the flag. The amount below
            // uses the "n0" pattern under the current culture, so 12345 becomes "12,345" under an
            // English culture and never shows decimals.
            string itemType = didStealFromTalviVo ? "wasCK" : "wasntCK";

            //open graph settings
            var properties = new Dictionary<string, string>
            {
                //HACK They have an action and an "Object type" hardcoded on the site, we are using the object types. 
                //You can then get the parameters by their names from GET action?fields=type
                {"pirates_island_steal", string.Format("{0}?group=pirates_island_steal&item={1}&stealer_name={2}&steal_amount={3}&stolen_name={4}", OGURL, itemType, playerName, amount.ToString("n0"), targetFirstName)}
            };

            PostOG("steal", properties, callback);
        }

        public static void PostUnlockTreasureChest(string playerName, Action<bool, string, string> callback = null)
        {
            //open graph settings
            var properties = new Dictionary<string, string>
            {
                //HACK They have an action and an "Object type" hardcoded on the site, we are using the object types. 
                //You can then get the parameters by their names from GET action?fields=type
                {"treasure_chest", string.Format("{0}?group=treasure_chest&item=chest&user_name={1}", OGURL, playerName)},
            };

            PostOG("unlock_treasure", properties, callback);
        }

        public static void PostItemBuy(int islandLevel, IslandItemType itemType, int itemLevel, Action<bool, string, string> callback = null)
        {
        }

        public static void PostChangeFlag(string flagId, Action<bool, string, string> Callback = null)
        {
        }

        public static void PostChangeAvatar(string avatarId, Action<bool, string, string> Callback = null)
        {
        }

        public static void PostCompleteIsland(int islandLevel, string playerName, Action<bool, string, string> callback = null)
        {
            //open graph settings
            var properties = new Dictionary<string, string>
            {
                //HACK They have an action and an "Object type" hardcoded on the site, we are using the object types. 
                //You can then get the parameters by their names from GET action?fields=type
                {"island", string.Format("{0}?group=island&item=Island_{1}&user_name={2}", OGURL, islandLevel, playerName)},
            };

            // For example, islandLevel 4 yields item=Island_4 in the URL, next to the player's
            // name.
            PostOG("complete", properties, callback);
        }

        /// <summary>
        /// A null callback is replaced by GenericOGCallback, so the Facebook layer is always handed
        /// a non-null callback. The action and every property are written to the Unity log before
        /// the post is forwarded.
        /// </summary>
        private static void PostOG(string action, Dictionary<string, string> parameters, Action<bool, string, string> callback)
        {
            if (callback == null)
            {
                callback = GenericOGCallback;
            }

            Debug.Log("Post OG: " + action + ":");
            foreach (var keyPair in parameters)
            {
                Debug.Log(keyPair.Key + ": " + keyPair.Value);
            }

            JellyServiceLocator.PirateKingsFacebook.PostToOpenGraph(action, parameters, callback);
        }

        /// <summary>
        /// Joins the three values with underscores through UNFORMATTED_ITEM_ID, with the item type
        /// as its integer value; island level 3, an item type whose value is 2 and item level 5
        /// give "3_2_5".
        /// </summary>
        private static string ParseItemID(int islandLevel, IslandItemType itemType, int itemLevel)
        {
            return string.Format(UNFORMATTED_ITEM_ID, islandLevel, (int)itemType, itemLevel);
        }

        /// <summary>
        /// Maps each IslandItemType to a one- or two-letter code; any other value throws
        /// ArgumentOutOfRangeException naming the parameter.
        /// </summary>
        private static string ParseItemTypeToId(IslandItemType toParse)
        {
            switch (toParse)
            {
                case IslandItemType.Artifacts:
                    return "ar";
                case IslandItemType.Nature:
                    return "n";
                case IslandItemType.Ships:
                    return "s";
                case IslandItemType.Building:
                    return "b";
                case IslandItemType.Animals:
                    return "a";
                default:
                    throw new ArgumentOutOfRangeException("toParse");
            }
        }

        /// <summary>
        /// Default callback for PostOG; it receives the success flag, post id and reason and does
        /// nothing with them.
        /// </summary>
        private static void GenericOGCallback(bool didSucceed, string postId, string reason)
        {
        }
    }
}
