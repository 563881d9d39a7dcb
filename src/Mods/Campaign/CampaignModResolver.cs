/*
 * Turns one campaign JSON file from a mod into a CampaignModDefinition and registers it in the
 * campaign manifest under an identifier built from the mod and file names. Each field is read with
 * a supplied default, and map paths are resolved against the mod's folder. Clear removes all mod
 * campaigns from the manifest before a reload.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using ModManagement;
using Newtonsoft.Json.Linq;
using SongsOfConquest.Common.Campaign;
using UnityEngine;
using Bitwave.Platform;

namespace SongsOfConquest.Mods.Campaign
{
    public class CampaignModResolver
    {
        private readonly ICampaignManifest _manifest;
        private readonly IFileSystemManager _fileSystemManager;
        
        public CampaignModResolver(ICampaignManifest manifest, IFileSystemManager fileSystemManager)
        {
            _manifest = manifest;
            _fileSystemManager = fileSystemManager;
        }

        public void Clear()
        {
            _manifest.ClearAllModCampaigns();
        }

        public async UniTask<ModErrorMessage[]> Resolve(IMod mod, string fileName, JToken json, System.Threading.CancellationToken cancellationToken)
        {
            // Without a faction key the default is Sandmakers; if the string does not parse,
            // faction holds the enum's zero value.
            System.Enum.TryParse(json["faction"].TryGetValue(FactionTypes.Sandmakers.ToString()), out FactionTypes faction);
            
            var basePath = await _fileSystemManager.ResolvePath(mod.path, cancellationToken);
            
            // Select is lazy, so this lambda runs when Maps is built below, after basePath has
            // been awaited.
            var maps = json["maps"].ToArray(Array.Empty<JToken>()).Select((token, index) =>
            {
                // Each map file path is joined to the mod's resolved folder; a map with no path
                // points at the folder itself.
                CampaignMapPathEntry next = new CampaignMapPathEntry(Path.Combine(basePath, token["path"].TryGetValue(string.Empty)));
                
                // Identifier and display name default to the one-based position, so a third map
                // without them gets "3". Wielder identifiers are prefixed with the mod name, so
                // mod Foo with wielder Bar gives "Foo.Bar". Wielders transfer as Certain when a
                // wieldersToTransfer key exists, otherwise None. Troops and bacterias transfer by
                // default; artifacts, wallet and game variables do not.
                return new CampaignModMapDefinition(mod)
                {
                    Identifier                  = token["identifier"].TryGetValue((index + 1).ToString()),
                    DisplayName                 = token["displayName"].TryGetValue((index + 1).ToString()),
                    Paths                       = new CampaignMapPath(null, next, null),
                    SpecificCommandersToTransfer = token["wieldersToTransfer"].ToArray(Array.Empty<string>()).ToList(),
                    MapLocation                 = token["location"].ToVector2(new Vector2(0.5f, 0.5f)),
                    UnlocksMaps                 = token["unlocksMaps"].ToArray(Array.Empty<string>()),
                    CustomPortrait              = token["customPortrait"].TryGetValue(string.Empty),
                    WielderIdentifier           = mod.name + "." + token["wielder"].TryGetValue(string.Empty),
                    FrameLevel                  = token["frameLevel"].TryGetValue(0),
                    TransferWielder             = token["transferWielder"].ToEnum(token["wieldersToTransfer"] != null ? CampaignWielderTransferType.Certain : CampaignWielderTransferType.None),
                    TransferArtifacts           = token["transferArtifacts"].ToEnum(CampaignArtifactTransferType.None),
                    TransferTroops              = token["transferTroops"].ToEnum(CampaignTroopTransferType.All),
                    TransferBacterias           = token["transferBacterias"].TryGetValue(true),
                    TransferGameVariables       = token["transferGameVariables"].TryGetValue(false),
                    TransferWallet              = token["transferWallet"].TryGetValue(false),
                };
            });
            
            // Mod Foo with campaign file tales yields the identifier Foo_tales.
            var identifier = $"{mod.name}_{fileName}";
            var definition = new CampaignModDefinition(mod, identifier, json["profileTexture"].TryGetValue(string.Empty), json["backgroundTexture"].TryGetValue(string.Empty), json["credits"].TryGetValue(string.Empty), json["iconTexture"].TryGetValue(string.Empty))
            {
                Faction     = faction,
                Title       = json["title"].TryGetValue("Missing title"),
                SubTitle    = json["subTitle"].TryGetValue("Missing sub title"),
                Description = json["description"].TryGetValue("Missing description"),
                Callout     = json["callout"].TryGetValue(string.Empty),
                Maps        = maps.ToList<ICampaignMapDefinition>(),
            };

            _manifest.AddModCampaign(identifier, definition);
            mod.AddTag(ModTags.Campaign);
            // This method produces no error messages; the returned array is always empty.
            return new ModErrorMessage[0];
        }
    }
}
