/*
 * Checks that wielder packs in a user folder's Mods directory become commander definitions once a
 * Session starts, and reads them back through the wielder manifest. One test borrows a built-in
 * sprite and takes its template stats, cost and prefab. The others use the Hermit pack's own
 * sprite, images and audio, whose prefab carries a WielderModAnimatorAdapter. Work on prefabs,
 * textures or audio runs inside EngineLoop.Run. The adapter test drains the loop with
 * EngineLoop.WaitUntilIdle before it checks the events it recorded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Host;
using ModManagement.Sprite;
using SongsOfConquest;
using SongsOfConquest.Client.Adventure.Map;
using SongsOfConquest.Client.MapEntities;
using SongsOfConquest.Common.Bacterias;
using SongsOfConquest.Common.Gamestate.Commander;
using SongsOfConquest.Modding;
using SongsOfConquest.Mods;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CommanderTests
    {
        /// <summary>
        /// ModWielders is read from the concrete WielderManifest, so the resolved IWielderManifest
        /// is cast to it; the cast throws if the container supplies another implementation.
        /// </summary>
        private static IReadOnlyList<ICommanderDefinition> ModWielders(Session session) => ((WielderManifest)session.Container.Resolve<IWielderManifest>()).ModWielders;

        /// <summary>
        /// Builds a complete own-sprite pack. The json names "hermit" as the sprite, "face" as the
        /// portrait, "body" as the sketch and two selection clips, and each of these files is
        /// written beside it. The images have distinct sizes so a test can tell which texture was
        /// loaded. The sprite has one three-frame "idle" animation with a "step" trigger on frame
        /// 1, plus the "billboard" tag; the wav files are empty.
        /// </summary>
        private static UserFolder HermitPack() => new UserFolder()
            .Write("Mods/Hermit/hermit.json", @"{ ""type"": ""wielder"", ""sprite"": ""hermit"", ""portrait"": ""face"", ""sketch"": ""body"", ""name"": ""Hermit"", ""command"": 9, ""selectionAudio"": [""hello"", ""greetings""] }")
            .Write("Mods/Hermit/hermit.sprite", @"{ ""tags"": [""billboard""], ""animations"": { ""idle"": { ""frames"": 3, ""triggers"": { ""step"": 1 } } } }")
            .Write("Mods/Hermit/hermit.png", UserFolder.Png(32, 32))
            .Write("Mods/Hermit/hermit_teamcolor.png", UserFolder.Png(32, 32))
            .Write("Mods/Hermit/face.png", UserFolder.Png(64, 80))
            .Write("Mods/Hermit/body.png", UserFolder.Png(128, 256))
            .Write("Mods/Hermit/hello.wav", new byte[0])
            .Write("Mods/Hermit/greetings.wav", new byte[0]);

        [Fact]
        public async Task BuiltInSpriteGivesTemplateValuesAndPrefab()
        {
            // Only name and offense are set, so the asserted defense, faction and cost come from
            // the built-in template, not from the pack.
            using var folder = new UserFolder().Write("Mods/Veteran/veteran.json", @"{ ""type"": ""wielder"", ""sprite"": ""Brannoc"", ""name"": ""Veteran"", ""offense"": 7 }");
            using var session = Session.Start(folder.Path, AllowedMods.All);

            var wielder = ModWielders(session).Single();
            // One tuple compares four values at once; only the 7 appears in the json, while 2 and
            // Arleon are expected from the template.
            Assert.Equal(("Veteran", 7, 2, (int)FactionTypes.Arleon), (wielder.NameKey, wielder.Stats.Offense.OriginalValue, wielder.Stats.Defense.OriginalValue, wielder.FactionIndex));
            Assert.Equal(1500, wielder.Cost.CostEntries.Single().Amount);
            // Prefab loading has to happen on the engine loop; ToUniTask().AsTask() turns the
            // game's async result into a Task that the loop can await.
            var prefab = await EngineLoop.Run(() => wielder.InstantiatePrefab().ToUniTask().AsTask());
            Assert.Equal("Brannoc", prefab.name);
            Assert.NotNull(await EngineLoop.Run(() => wielder.LoadPortrait().ToUniTask().AsTask()));
            Assert.NotNull(await EngineLoop.Run(() => wielder.LoadFullBodySketch().ToUniTask().AsTask()));
        }

        [Fact]
        public async Task OwnSpriteGivesDefaultDefinitionAndModelFromPack()
        {
            using var folder = HermitPack();
            using var session = Session.Start(folder.Path, AllowedMods.All);

            // Command 9 comes from the json; movement 18 and the Sandmakers faction are the values
            // expected for a wielder that has its own sprite.
            var wielder = ModWielders(session).Single();
            Assert.Equal((9, 18, (int)FactionTypes.Sandmakers), (wielder.Stats.Command.OriginalValue, wielder.Stats.Movement.OriginalValue, wielder.FactionIndex));
            // All checks share one loop call because the prefab and its components exist only
            // while the engine loop is running.
            await EngineLoop.Run(async () =>
            {
                var prefab = await wielder.InstantiatePrefab().ToUniTask();
                var adapter = prefab.GetComponent<WielderModAnimatorAdapter>();
                // The sprite behavior is private to the adapter, so it is read by reflection;
                // renaming _spriteBehavior breaks this test.
                var behavior = (ISpriteBehavior)typeof(WielderModAnimatorAdapter).GetField("_spriteBehavior", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(adapter);
                Assert.NotNull(prefab.GetComponent<TeamColorController>());
                // Exactly one object may use TeamColorMaterial, matching the pack's single
                // teamcolor image.
                Assert.NotNull(behavior.GetGameObjectsWithMaterial("TeamColorMaterial").Single().GetComponent<TeamColorNode>());
                Assert.All(behavior.GetTaggedGameObjects("billboard"), x => Assert.NotNull(x.GetComponent<Billboard>()));

                // Width 64 identifies face.png and width 128 identifies body.png, showing that
                // portrait and sketch follow their json keys.
                Assert.Equal(64, (await wielder.LoadPortrait().ToUniTask()).texture.width);
                Assert.Equal(128, (await wielder.LoadFullBodySketch().ToUniTask()).texture.width);
                // Selection audio returns one of the two listed clips, so either name passes; the
                // pack has no death clip, so that load yields null.
                Assert.Contains((await wielder.LoadCustomAudio(CommanderCustomAudio.Selection).ToUniTask()).name, new[] { "hello", "greetings" });
                Assert.Null(await wielder.LoadCustomAudio(CommanderCustomAudio.Death).ToUniTask());
            });
        }

        [Fact]
        public void UnknownSpecializationIsReportedAndCommanderStillRegisters()
        {
            // The list mixes a known specialization written in lower case with one that does not
            // exist.
            using var folder = new UserFolder().Write("Mods/Juggler/juggler.json", @"{ ""type"": ""wielder"", ""sprite"": ""Brannoc"", ""name"": ""Juggler"", ""specializations"": [""pathfinder"", ""Juggling""] }");
            Session session = null;
            // The session is assigned inside the captured action so that startup output is
            // collected; the using block below disposes it.
            var output = ConsoleOutput.Of(() => session = Session.Start(folder.Path, AllowedMods.All));

            using (session)
            {
                // The unknown entry is logged with the pack name as prefix, and the wielder still
                // registers with only the known entry, mapped despite its lower case.
                Assert.Contains("(Juggler): Unable to find specialization called Juggling for wielder named Juggler", output);
                Assert.Equal(BacteriaTypes.Pathfinder, ModWielders(session).Single().Specializations.Single().BacteriaType);
            }
        }

        [Fact]
        public async Task AdapterPlaysPausesStopsAndForwardsEvents()
        {
            using var folder = HermitPack();
            using var session = Session.Start(folder.Path, AllowedMods.All);
            // Labels are collected across both loop calls so that the order of every callback can
            // be compared at the end.
            var events = new List<string>();
            WielderModAnimatorAdapter adapter = null;

            await EngineLoop.Run(async () =>
            {
                adapter = (await ModWielders(session).Single().InstantiatePrefab().ToUniTask()).GetComponent<WielderModAnimatorAdapter>();
                adapter.OnAnimationStarted = x => events.Add("started " + x);
                adapter.OnTrigger = () => events.Add("trigger");
                adapter.OnEventTrigger = x => events.Add("trigger " + x);
                adapter.OnComplete = () => events.Add("completed");
                adapter.OnAnimationCompleted = x => events.Add("completed " + x);

                // "walk" is not among the sprite's animations, so Play returns false and should
                // raise no event; "idle" exists.
                Assert.False(adapter.Play("walk"));
                Assert.True(adapter.Play("idle"));
                adapter.Pause();
                Assert.False(adapter.IsPlaying);
                adapter.Unpause();
                Assert.True(adapter.IsPlaying);
            });
            // Waiting for idle lets the three-frame idle animation run to its end before the list
            // is read.
            EngineLoop.WaitUntilIdle();
            // The plain and named hooks fire in pairs: start, both trigger forms on the step
            // frame, then both completion forms.
            Assert.Equal(new[] { "started idle", "trigger", "trigger step", "completed", "completed idle" }, events);

            await EngineLoop.Run(() =>
            {
                // Stop right after Play: the last event is the new "started idle", so stopping
                // raises neither a trigger nor a completion.
                adapter.Play("idle");
                adapter.Stop();
                return Task.CompletedTask;
            });
            EngineLoop.WaitUntilIdle();
            Assert.False(adapter.IsPlaying);
            Assert.Equal("started idle", events.Last());
        }
    }
}
