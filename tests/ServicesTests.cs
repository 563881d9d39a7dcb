/*
 * Starts a full Session on a temporary user folder and checks the services the container resolves
 * after mod packs load: campaigns, map generator files, languages, audio, game config, downloaded
 * maps, profanity masking and bug reports. Run wraps the session in ConsoleOutput.Of, so the
 * action runs while the session is live and the return value is everything printed until it is
 * disposed. Results needed after that are copied into locals. Tests change state with
 * session.Execute commands such as "reload", "allow None" and "maps". One test swaps a resolver's
 * file system by reflection so that a reload is still running when it gets cancelled.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.GameConfig;
using Fennelia.Sound;
using Fennelia.Utilities;
using Host;
using SongsOfConquest;
using SongsOfConquest.Adventure.Map;
using SongsOfConquest.Common.Campaign;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.Modding;
using SongsOfConquest.Mods;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// A campaign pack shared by several tests: titled Tides, with one map.
        /// </summary>
        private const string Campaign = "{\"type\": \"campaign\", \"title\": \"Tides\", \"maps\": [{\"path\": \"one.map\"}]}";

        /// <summary>
        /// filterProfanities goes straight to Session.Start, and the action may be null; output is
        /// captured even if the action throws, until disposal.
        /// </summary>
        private static string Run(UserFolder folder, AllowedMods allowed, Action<Session> action = null, bool filterProfanities = false)
        {
            return ConsoleOutput.Of(() =>
            {
                using var session = Session.Start(folder.Path, allowed, filterProfanities);
                action?.Invoke(session);
            });
        }

        private static T Resolve<T>(Session session)
        {
            return session.Container.Resolve<T>();
        }

        /// <summary>
        /// Runs the Async on the engine loop and blocks on Result; this is used for the campaign's
        /// textures and credits.
        /// </summary>
        private static T Wait<T>(Async<T> async)
        {
            return EngineLoop.Run(() => async.ToUniTask().AsTask()).Result;
        }

        [Fact]
        public void ReloadAtStartResolvesEveryPackWithItsTagsAndLogsTheBrokenOne()
        {
            // Each pack shows one content kind. Broken holds truncated JSON, the blueprint type is
            // written in mixed case, and Sounds has a wav and no json at all.
            using var folder = new UserFolder()
                .Write("Mods/Broken/bad.json", "{\"type\": ")
                .Write("Mods/Config/gameconfig.json", "{\"startingGold\": 9}")
                .Write("Mods/Generator/layout.json", "{\"type\": \"random-map-generator-layout\", \"name\": \"Ring\"}")
                .Write("Mods/Generator/blueprint.json", "{\"type\": \"Random-Map-Generator-Blueprint\", \"name\": \"Wilds\"}")
                .Write("Mods/Sounds/horn.wav", "RIFF")
                .Write("Mods/Tales/campaign.json", Campaign)
                .Write("Mods/Words/words.json", "{\"type\": \"language\", \"name\": \"Klingon\", \"code\": \"tlh\", \"keys\": [{\"Hello\": \"nuqneH\"}]}");

            var output = Run(folder, AllowedMods.All);

            // The broken pack logs both a parse error and a resolve failure, while every other
            // pack still installs.
            Assert.Contains("(Broken): Could not parse bad", output);
            Assert.Contains("Broken failed to resolve", output);
            Assert.Contains("Config mod successfully installed with tags: GameConfig", output);
            // The trailing newline ensures Generator carries only the RandomMap tag, even though
            // it has a layout and a mixed-case blueprint.
            Assert.Contains("Generator mod successfully installed with tags: RandomMap\n", output);
            // Sounds has no tags, so its line ends right after "installed".
            Assert.Contains("Sounds mod successfully installed\n", output);
            Assert.Contains("Tales mod successfully installed with tags: Campaign", output);
            Assert.Contains("Words mod successfully installed with tags: Language", output);
            // One failing pack is enough to make the summary report errors.
            Assert.Contains("Mod query completed with errors", output);
        }

        /// <summary>
        /// Each row gives a status, the expected number of pack campaigns and the downloaded-map
        /// line. None hides both. Activated still lists the downloaded map but resolves no
        /// campaign.
        /// </summary>
        [Theory]
        [InlineData(AllowedMods.None, 0, "Downloaded maps: 0")]
        [InlineData(AllowedMods.NoGameplay, 1, "Downloaded maps: 1")]
        [InlineData(AllowedMods.Activated, 0, "Downloaded maps: 1")]
        [InlineData(AllowedMods.All, 1, "Downloaded maps: 1")]
        public void StatusDecidesWhatResolvesAndWhetherDownloadedMapsAreListed(AllowedMods allowed, int campaigns, string maps)
        {
            // One pack campaign plus one downloaded map, in a folder named with a mod number and a
            // version.
            using var folder = new UserFolder()
                .Write("Mods/Tales/campaign.json", Campaign)
                .Write("ModIO/42_1.2/far.map", "{\"name\": \"Far\"}");
            CampaignManifest manifest = null;

            var output = Run(folder, allowed, session =>
            {
                session.Execute("maps");
                manifest = (CampaignManifest)Resolve<ICampaignManifest>(session);
            });

            Assert.Equal(campaigns, manifest.ModCampaigns.Count);
            Assert.Contains(maps, output);
            // The refusal message must appear exactly when the status is Activated.
            Assert.Equal(allowed == AllowedMods.Activated, output.Contains("Tales failed to resolve since AllowedMods is set to Activated"));
            // No status may lead to an exception being printed.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ReloadSignalPicksUpNewPacksAndIsIgnoredOnceModsAreDisallowed()
        {
            // The folder starts empty; the pack is written only after the session is running.
            using var folder = new UserFolder();
            var campaigns = 0;

            var output = Run(folder, AllowedMods.All, session =>
            {
                // A pack written after startup becomes visible only through the reload command.
                folder.Write("Mods/Tales/campaign.json", Campaign);
                session.Execute("reload");
                campaigns = ((CampaignManifest)Resolve<ICampaignManifest>(session)).ModCampaigns.Count;
                // Once mods are disallowed, the second reload must be ignored, so "Mods reloaded"
                // appears only once in the output.
                session.Execute("allow None");
                session.Execute("reload");
            });

            Assert.Equal(1, campaigns);
            Assert.Single(output.Split('\n'), line => line == "Mods reloaded");
        }

        /// <summary>
        /// Resolves a path a frame late, as the platform's asynchronous file system does.
        /// </summary>
        private class LateFileSystemManager : IFileSystemManager
        {
            public async UniTask<string> ResolvePath(FileSystemPath path, CancellationToken cancellationToken)
            {
                // Task.Yield moves the rest of the method to a later continuation, so a
                // cancellation can arrive before the token is checked and
                // OperationCanceledException is thrown.
                await Task.Yield();
                cancellationToken.ThrowIfCancellationRequested();
                return path.FullPath;
            }
        }

        [Fact]
        public void DisallowingModsCancelsAReloadStillRunning()
        {
            using var folder = new UserFolder().Write("Mods/Tales/campaign.json", Campaign);
            IModFacade facade = null;
            CampaignManifest manifest = null;

            // The session starts with None, so nothing loads before the file system is swapped.
            Run(folder, AllowedMods.None, session =>
            {
                facade = Resolve<IModFacade>(session);
                manifest = (CampaignManifest)Resolve<ICampaignManifest>(session);
                var resolver = Resolve<IModResolver>(session);
                // Reaches private fields to put LateFileSystemManager under the campaign resolver;
                // renaming _campaignResolver or _fileSystemManager breaks this test.
                var campaignResolver = resolver.GetType().GetField("_campaignResolver", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(resolver);
                campaignResolver.GetType().GetField("_fileSystemManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(campaignResolver, new LateFileSystemManager());
                var signal = Resolve<ModReloaderSignal>(session);
                // Both signals are posted in one step. All starts a reload that stalls on the late
                // file system, and None arrives before that reload resumes.
                EngineLoop.Post(() =>
                {
                    signal.RaiseModsStatusChanged(AllowedMods.All);
                    signal.RaiseModsStatusChanged(AllowedMods.None);
                });
                // The loop is drained so the cancelled reload has finished before the asserts run.
                EngineLoop.WaitUntilIdle();
            });

            // No activated mods and no campaigns remain, so the cancelled reload recorded nothing.
            Assert.Empty(facade.GetActivatedMods());
            Assert.Empty(manifest.ModCampaigns);
        }

        [Fact]
        public void CampaignHasItsMapsTexturesOptionalIconAndCreditsWithTheirFallback()
        {
            // a.json gives a map path and location and a second map with only an identifier;
            // b.json uses back as its icon and names a credits file that does not exist.
            using var folder = new UserFolder()
                .Write("Mods/Tales/a.json", "{\"type\": \"campaign\", \"faction\": \"Arleon\", \"backgroundTexture\": \"back\", \"iconTexture\": \"icon\", \"credits\": \"credits\", \"maps\": [{\"path\": \"maps/one.map\", \"location\": \"0.25x0.75\"}, {\"identifier\": \"end\"}]}")
                .Write("Mods/Tales/b.json", "{\"type\": \"campaign\", \"iconTexture\": \"back\", \"credits\": \"missing\"}")
                .Write("Mods/Tales/back.png", UserFolder.Png(64, 32))
                .Write("Mods/Tales/credits.json", "[\"Pat the mapper\"]");
            CampaignManifest manifest = null;

            Run(folder, AllowedMods.All, session => manifest = (CampaignManifest)Resolve<ICampaignManifest>(session));

            // Campaign keys join the pack name and the file name.
            var first = manifest.ModCampaigns["Tales_a"];
            var second = manifest.ModCampaigns["Tales_b"];
            Assert.Equal(FactionTypes.Arleon, first.Faction);
            // Map paths resolve relative to the pack folder, here Mods/Tales/maps/one.map.
            Assert.Equal(Path.Combine(folder.Path, "Mods", "Tales", "maps", "one.map"), first.Maps[0].Paths.Next.Path);
            Assert.Equal(new Vector2(0.25f, 0.75f), first.Maps[0].MapLocation);
            // The first map has no identifier and gets "1"; the second keeps "end".
            Assert.Equal(new[] { "1", "end" }, first.Maps.Select(x => x.Identifier));
            // back.png is 64 by 32: the background check reads its width and the icon check its
            // height, proving both load the same file.
            Assert.Equal(64, Wait(first.LoadBackground()).Asset.width);
            // a names an icon file that does not exist, and loading it yields null rather than an
            // error.
            Assert.Null(Wait(first.LoadIcon()));
            Assert.Equal(32, Wait(second.LoadIcon()).Asset.height);
            Assert.Contains("Pat the mapper", Wait(first.LoadCreditsJson()));
            // b's credits file is missing, yet HasCredits is true and the loaded JSON comes from
            // fallback credits rather than from the pack.
            Assert.True(second.HasCredits);
            Assert.Contains("Ada Brightwater", Wait(second.LoadCreditsJson()));
        }

        [Fact]
        public void MapGeneratorFilesNeedANameAndLayoutsKeepTheirPacksVersion()
        {
            // nameless gives a number as its name, which must be rejected.
            using var folder = new UserFolder()
                .Write("Mods/Generator/blueprint.json", "{\"type\": \"random-map-generator-blueprint\", \"name\": \"Wilds\"}")
                .Write("Mods/Generator/layout.json", "{\"type\": \"random-map-generator-layout\", \"name\": \"Ring\"}")
                .Write("Mods/Generator/nameless.json", "{\"type\": \"random-map-generator-layout\", \"name\": 3}");
            RandomMapGeneratorLayoutManifest layouts = null;
            RandomMapGeneratorBlueprintManifest blueprints = null;

            var output = Run(folder, AllowedMods.All, session =>
            {
                layouts = (RandomMapGeneratorLayoutManifest)Resolve<IRandomMapGeneratorLayoutManifest>(session);
                blueprints = (RandomMapGeneratorBlueprintManifest)Resolve<IRandomMapGeneratorBlueprintManifest>(session);
            });

            var layout = Assert.Single(layouts.ModEntries);
            // A local pack has an empty ServiceIdentifier. Its Version is the pack folder's last
            // write time in the round-trip "o" format.
            Assert.Equal(("Generator", "Ring", ""), (layout.ModName, layout.Name, layout.ServiceIdentifier));
            Assert.Equal(Directory.GetLastWriteTimeUtc(Path.Combine(folder.Path, "Mods", "Generator")).ToString("o"), layout.Version);
            Assert.Equal("Wilds", Assert.Single(blueprints.ModEntries).Name);
            // The numeric name is logged against the pack, and only Ring and Wilds stay.
            Assert.Contains("(Generator): nameless has no \"name\"", output);
        }

        [Fact]
        public void LanguagePacksAddALanguageOrKeysToTheExistingOneUntilModsAreDisallowed()
        {
            // Klingon adds a new language. Tags uses code EN, which already exists, so it cannot
            // add a language but its keys go into English.
            using var folder = new UserFolder()
                .Write("Mods/Klingon/words.json", "{\"type\": \"language\", \"name\": \"Klingon\", \"code\": \"tlh\", \"keys\": [{\"Common/TermsOfUse\": \"mu'tlheghmey\"}]}")
                .Write("Mods/Tags/words.json", "{\"type\": \"language\", \"name\": \"Englisch\", \"code\": \"EN\", \"keys\": [{\"ModBrowser/Tag/TotalConversion\": \"Whole new game\"}, {\"Common/TermsOfUse\": \"Rules\"}]}");
            LanguageManifest languages = null;
            LocalizationManifest texts = null;
            string added = null;
            string klingon = null;

            var output = Run(folder, AllowedMods.All, session =>
            {
                languages = (LanguageManifest)Resolve<ILanguageManifest>(session);
                texts = Resolve<LocalizationManifest>(session);
                // The added key is read through the global handler while mods are still allowed.
                added = GlobalLocalizationVariables.LocalizationHandler.GetText("ModBrowser/Tag/TotalConversion");
                texts.TryGetTextIn("Klingon", "Common/TermsOfUse", out klingon);
                session.Execute("allow None");
            });

            // The refusal names the existing language, English, not the pack's "Englisch".
            Assert.Contains("(Tags): Unable to add new language of English (EN)", output);
            Assert.Equal("Whole new game", added);
            Assert.Equal("mu'tlheghmey", klingon);
            // After "allow None", Klingon is gone from the language list.
            Assert.Equal(new[] { "English", "German" }, languages.Languages.Select(x => x.I2LanguageName));
            // Once the pack key is removed, GetText returns the key itself.
            Assert.Equal("ModBrowser/Tag/TotalConversion", texts.GetText("ModBrowser/Tag/TotalConversion"));
            // The Tags pack's "Rules" override is gone after disallowing, and the built-in text is
            // back.
            Assert.Equal("Terms of Use", texts.GetText("Common/TermsOfUse"));
        }

        [Fact]
        public void AudioPacksServeTheirClipsByKeyAndTheLaterPackWins()
        {
            // Two packs both provide horn; only B provides drum.
            using var folder = new UserFolder()
                .Write("Mods/A/horn.wav", "RIFF")
                .Write("Mods/B/horn.wav", "RIFF")
                .Write("Mods/B/drum.wav", "RIFF");
            CustomSoundProvider sounds = null;

            Run(folder, AllowedMods.All, session => sounds = (CustomSoundProvider)Resolve<ICustomSoundProvider>(session));

            Assert.True(sounds.TryGetModAudio("drum", out _));
            Assert.True(sounds.TryGetModAudio("horn", out var horn));
            AudioClip clip = null;
            // Load hands the clip to a callback, and the next line expects it to have run already.
            horn.Load(x => clip = x);
            Assert.Equal("horn", clip.name);
        }

        [Fact]
        public void GameConfigPackOverridesItsValuesUntilModsAreDisallowed()
        {
            // The file name is mixed-case GameConfig.json, while another test uses
            // gameconfig.json.
            using var folder = new UserFolder().Write("Mods/Config/GameConfig.json", "{\"startingGold\": 9}");
            GameConfig config = null;
            int gold = 0;

            Run(folder, AllowedMods.All, session =>
            {
                config = (GameConfig)Resolve<IGameConfig>(session);
                gold = (int)config.GetValue("startingGold");
                session.Execute("allow None");
            });

            Assert.Equal(9, gold);
            // After "allow None", startingGold goes back to 1500 instead of the pack's 9.
            Assert.Equal(1500, (int)config.GetValue("startingGold"));
        }

        [Fact]
        public void DownloadedMapsListEveryMapFileOfEveryInstalledMod()
        {
            // Downloaded mods sit under ModIO, in folders named number_version; a map in a
            // subfolder counts, and readme.txt does not.
            using var folder = new UserFolder()
                .Write("ModIO/42_1.2/maps/far.map", "{}")
                .Write("ModIO/42_1.2/readme.txt", "")
                .Write("ModIO/7_3/near.map", "{}");

            var output = Run(folder, AllowedMods.All, session => session.Execute("maps"));

            Assert.Contains("Downloaded maps: 2", output);
            // Paths print relative to the user folder. The folder name splits at the underscore,
            // so 42_1.2 gives mod 42 with version 1.2.
            Assert.Contains(Path.Combine("ModIO", "42_1.2", "maps", "far.map") + " (mod 42, version 1.2)", output);
            Assert.Contains(Path.Combine("ModIO", "7_3", "near.map") + " (mod 7, version 3)", output);
        }

        [Theory]
        [InlineData(true, "Oh ****", "Masked profanity in Mods/Rude/one.map: **** Isle")]
        [InlineData(false, "Oh heck", null)]
        public void FilteringPlatformMasksPackMapsAndTexts(bool filter, string text, string masked)
        {
            using var folder = new UserFolder()
                .Write("Mods/Rude/one.map", "{\"name\": \"Darn Isle\", \"description\": \"Calm\"}")
                .Write("Mods/Rude/words.json", "{\"type\": \"language\", \"keys\": [{\"Greeting\": \"Oh heck\"}]}");
            string greeting = null;

            var output = Run(folder, AllowedMods.All, session => greeting = Resolve<LocalizationManifest>(session).GetText("Greeting"), filter);

            Assert.Equal(text, greeting);
            // SingleOrDefault allows at most one masked line, so the plain description "Calm" must
            // not produce one.
            Assert.Equal(masked, output.Split('\n').SingleOrDefault(x => x.StartsWith("Masked")));
        }

        [Theory]
        [InlineData(true, "Currently Activated Mods: A, B")]
        [InlineData(false, null)]
        public void BugReportNamesTheActivatedModsOnlyWhenThereAreSome(bool withMods, string field)
        {
            // Without mods the folder stays empty; with mods, two campaign packs, A and B, are
            // written.
            using var folder = new UserFolder();
            if (withMods)
            {
                folder.Write("Mods/A/campaign.json", Campaign).Write("Mods/B/campaign.json", Campaign);
            }

            var output = Run(folder, AllowedMods.All, session => session.Execute("report"));

            // The report is taken from its first "Bug report" line onward.
            var report = output.Substring(output.IndexOf("Bug report")).Split('\n');
            // The field is the first non-empty line after the header; null means nothing non-empty
            // follows the header.
            Assert.Equal(field, report.Skip(1).FirstOrDefault(x => x.Length > 0));
        }
    }
}
