/*
 * Extension methods that read optional values from Json.NET tokens into game types. Each takes a
 * fallback that is returned when the token is null, as with a missing key, and the list readers
 * also return it when the token has no children. List readers build on the single-item readers, so
 * a bad field in one entry falls back field by field instead of failing the whole list, unless a
 * cast or parse throws.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using SongsOfConquest;
using SongsOfConquest.Common;
using SongsOfConquest.Common.Economy;
using SongsOfConquest.Common.Skills;
using UnityEngine;

namespace SongsOfConquest.Mods
{
    public static class ModResolverExtensions
    {
        /// <summary>
        /// Only a missing token uses the default; a token that is present but cannot convert to T
        /// throws from Value&lt;T&gt;.
        /// </summary>
        public static T TryGetValue<T>(this JToken token, T defaultValue)
        {
            return (token == null) ? defaultValue : token.Value<T>();
        }

        public static T ToEnum<T>(this JToken token, T defaultValue) where T : Enum
        {
            if (token == null)
                return defaultValue;

            var text = (string)token;

            try
            {
                // Parsing ignores case and also accepts numeric text. Enum.IsDefined rejects
                // numbers outside the declared members, so "99" on an enum with no such member
                // falls back to the default. A combined flags value, whose ToString contains a
                // comma, is kept.
                var value = (T)Enum.Parse(typeof(T), text, true);
                if (Enum.IsDefined(typeof(T), value) | value.ToString().Contains(","))
                    return value;

                return defaultValue;
            }
            catch (ArgumentException)
            {
                // Enum.Parse throws ArgumentException, or a subclass of it, for null, empty or
                // unknown names, and each of these becomes the default instead of propagating.
                return defaultValue;
            }
        }

        public static T[] ToEnums<T>(this JToken token, T[] defaultValue) where T : Enum
        {
            // An unreadable element becomes default(T), the enum's zero value, rather than being
            // dropped, so the array keeps one entry per child token.
            return (token == null) ? defaultValue : token.Select((x) => x.ToEnum<T>(default)).ToArray();
        }

        public static string[] ToStrings(this JToken token, string[] defaultValue)
        {
            return (token == null) ? defaultValue : token.Select((x) => (string)x).ToArray();
        }

        public static Cost ToCost(this JToken token, Cost defaultValue)
        {
            if (token == null || !token.HasValues) return defaultValue;

            var cost = new Cost();


            token.ForEach(x =>
            {
                // An entry whose type is unknown or missing is appended as ResourceType.None
                // instead of being skipped.
                var type = x["type"].ToEnum(ResourceType.None);
                var value = (int)x["value"];

                cost.Append(type, value);
            });

            // If Append leaves no entries, the fallback is returned instead of an empty Cost.
            if (cost.CostEntries.Count == 0)
                return defaultValue;

            return cost;
        }

        public static SkillReference ToSkillReference(this JToken token, SkillTypes defaultSkill, int defaultLevel)
        {
            return (token == null) ? new SkillReference(defaultSkill, defaultLevel) : new SkillReference(token["type"].ToEnum<SkillTypes>(defaultSkill), token["level"].TryGetValue(defaultLevel));
        }

        public static SkillReference[] ToSkillReferences(this JToken token, SkillReference[] defaultValue)
        {
            if (token == null || !token.HasValues) return defaultValue;

            // Within each entry, a missing type falls back to Command and a missing level to 3.
            return token.Select(x => x.ToSkillReference(SkillTypes.Command, 3)).ToArray();
        }
        
        
        public static TroopReference ToTroopReference(this JToken token, FactionTypes defaultFaction, int defaultUnit, int defaultSize, TroopUpgradeType defaultUpgrade)
        {
            return (token == null) ?
                new TroopReference((int)defaultFaction, defaultUnit, defaultSize, defaultUpgrade) :
                new TroopReference((int)token["faction"].ToEnum(defaultFaction), token["unit"].TryGetValue(defaultUnit), token["size"].TryGetValue(defaultSize), token["upgrade"].ToEnum(defaultUpgrade));
        }

        public static TroopReference[] ToTroopReferences(this JToken token, TroopReference[] defaultValue)
        {
            if (token == null || !token.HasValues) return defaultValue;
            
            // Missing fields fall back to faction Arleon, unit 0, size 5 and the upgrade enum's
            // zero value.
            return token.Select(x => x.ToTroopReference(FactionTypes.Arleon, default, 5,  default)).ToArray();
        }

        public static T[] ToArray<T>(this JToken token, T[] defaultValue)
        {
            if (token == null || !token.HasValues) return defaultValue;

            return token.Select(x => x.Value<T>()).ToArray();
        }

        public static Vector2 ToVector2(this JToken token, Vector2 defaultValue)
        {
            if (token == null)
                return defaultValue;
            
            // Expects text such as "1.5x2". Splitting on 'x' gives "1.5" and "2", which are parsed
            // with the invariant culture so that a dot is the decimal separator in every locale,
            // yielding (1.5, 2). Text without an 'x' makes text[1] throw.
            var text = token.Value<string>().Split('x');

            return new Vector2
            (
                float.Parse(text[0], CultureInfo.InvariantCulture),
                float.Parse(text[1], CultureInfo.InvariantCulture)
            );
        }
    }
}
