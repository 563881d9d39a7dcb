/*
 * Turns a mod's sprite description into a SpriteBehavior. It reads the JSON and loads both images
 * through the mod. It then builds a parent object with a base part and a team colour part, each
 * with its own copy of the material. The JSON's tags apply to both parts, and its animations
 * become the behavior's clips.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ModManagement.Sprite
{
    public static class SpriteGenerator
    {
        /// <summary>
        /// Builds a model from the mod's "name.sprite" JSON, its "name.png" image and its team
        /// colour image ("name_teamcolor.png" unless the JSON's "teamColor" names another); null
        /// when any of them is missing.
        /// </summary>
        public static async UniTask<ISpriteBehavior> Generate(IMod mod, string name, Material material)
        {
            if (!mod.HasText(".sprite", name))
            {
                return null;
            }

            var json = JObject.Parse(await mod.LoadText(".sprite", name));
            // A missing or explicitly null "teamColor" falls back to the default name.
            var teamColor = (string)json["teamColor"] ?? name + "_teamcolor";
            var sprite = await mod.LoadSprite(name);
            var teamColorSprite = await mod.LoadSprite(teamColor);
            if (sprite == null || teamColorSprite == null)
            {
                return null;
            }

            // A missing "tags" gives an empty array. The same array object is given to both parts.
            var tags = json["tags"]?.ToObject<string[]>() ?? Array.Empty<string>();
            var parent = new GameObject(name);
            // Each part gets a fresh copy of the material, so changing one leaves the other part
            // and the caller's material untouched.
            var parts = new List<SpritePart>
            {
                CreatePart(parent, name, sprite, new Material(material), tags),
                CreatePart(parent, teamColor, teamColorSprite, new Material(material) { name = "TeamColorMaterial" }, tags)
            };
            // Each entry maps a clip name to its frame count and triggers. For example, {"walk":
            // {"frames": 8, "triggers": {"step": 3}}} fires step on frame 3 of 8. Without
            // "animations", the behavior has no clips.
            var clips = json["animations"]?.ToObject<Dictionary<string, SpriteBehavior.Clip>>() ?? new Dictionary<string, SpriteBehavior.Clip>();
            return new SpriteBehavior(parent, parts, clips);
        }

        private static SpritePart CreatePart(GameObject parent, string name, UnityEngine.Sprite sprite, Material material, string[] tags)
        {
            var part = new GameObject(name).AddComponent<SpritePart>();
            // Each part is a child of the root, so the whole model moves with the root.
            part.transform.parent = parent.transform;
            part.sprite = sprite;
            part.material = material;
            part.tags = tags;
            return part;
        }
    }
}
