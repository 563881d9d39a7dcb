/*
 * Tests the helper libraries directly, without a Session: the Async result type and its bridge
 * from UniTask, FolderMod file lookups, ModManager reloads, and the sprite behavior built by
 * SpriteGenerator. Tests that need frames run inside EngineLoop.Run and measure progress with
 * Time.frameCount. File tests first point the static FileSystemPath.PrimaryUserRoot at a temporary
 * UserFolder, which makes that root state shared by every test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using ModManagement;
using ModManagement.Sprite;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LibrariesTests
    {
        [Fact]
        public void AsyncRunsWaitCallbacksInOrderOnceCompleted()
        {
            var calls = new List<int>();
            var async = new Async<int>();
            // Callbacks registered before completion are held until Complete runs them in
            // registration order; a Wait made after completion runs at once with the value, which
            // gives 1, 2, 7.
            async.Wait(x => calls.Add(1));
            async.Wait(x => calls.Add(2));
            Assert.Empty(calls);

            async.Complete(7);
            async.Wait(x => calls.Add(x));

            Assert.Equal(new[] { 1, 2, 7 }, calls);
        }

        [Fact]
        public async Task FromUniTaskCompletesWithTheResultWhenTheFramesHavePassed()
        {
            var (value, frames) = await EngineLoop.Run(async () =>
            {
                // The frame count is taken before the inner task starts, so a difference of 2
                // shows FromUniTask resolves only after WaitForNextFrame(2) has finished.
                var start = Time.frameCount;
                var value = await Async.FromUniTask(async () =>
                {
                    await new AsyncTaskProcessor().WaitForNextFrame(2).ToUniTask();
                    return 5;
                }).ToUniTask();
                return (value, Time.frameCount - start);
            });

            Assert.Equal(5, value);
            Assert.Equal(2, frames);
        }

        [Fact]
        public async Task FailedTaskSkipsWaitHandsOverTheExceptionAndRethrows()
        {
            await EngineLoop.Run(async () =>
            {
                Exception handed = null;
                var waited = false;
                // The second argument is the failure handler, which receives the exception.
                var async = Async.FromUniTask(FailNextFrame(), x => handed = x);
                async.Wait(() => waited = true);

                // Awaiting the failed Async rethrows. The handler got the same exception type, and
                // the Wait callback never ran.
                await Assert.ThrowsAsync<InvalidOperationException>(() => async.ToUniTask().AsTask());
                Assert.IsType<InvalidOperationException>(handed);
                Assert.False(waited);
            });
        }

        [Fact]
        public void FailureWithoutHandlerIsLoggedUnlessCancelled()
        {
            // Both calls pass a null handler. The plain failure must show in the captured console
            // output, and the cancellation must stay silent; Wait blocks until the loop call has
            // finished.
            var output = ConsoleOutput.Of(() => EngineLoop.Run(() =>
            {
                Async.FromUniTask(new UniTask(Task.FromException(new InvalidOperationException("broken"))), null);
                Async.FromUniTask(new UniTask(Task.FromException(new OperationCanceledException("stopped"))), null);
                return Task.CompletedTask;
            }).Wait());

            Assert.Contains("broken", output);
            Assert.DoesNotContain("stopped", output);
        }

        [Fact]
        public async Task ModWithoutTheAskedFileHasNothingToGive()
        {
            // The pack has only a sprite file and an image: no json, no portrait and no audio.
            using var user = new UserFolder().Write("Mods/Pack/knight.sprite", "{}").Write("Mods/Pack/knight.png", UserFolder.Png(32, 48));
            // FolderMod resolves its paths against PrimaryUserRoot, so the root is set before the
            // mod is built.
            FileSystemPath.PrimaryUserRoot = user.Path;
            var mod = new FolderMod(FileSystemPath.ForPrimaryUser("Mods/Pack"));

            Assert.False(mod.HasText(".json", "knight"));
            Assert.Null(await mod.LoadTexture("portrait", default));
            // LoadAudio returns false without invoking its callback; the callback would throw if
            // it were called.
            Assert.False(mod.LoadAudio("cheer", x => throw new InvalidOperationException()));
            // Generate gives null for this pack, which has an empty sprite description and, unlike
            // the animation test's pack, no teamcolor image.
            Assert.Null(await SpriteGenerator.Generate(mod, "knight", Resources.Load<Material>("Materials/CommanderSprite")));
        }

        [Fact]
        public async Task CancelledReloadFindsNoMods()
        {
            using var user = new UserFolder().Write("Mods/Pack/campaign.json", "{}");
            FileSystemPath.PrimaryUserRoot = user.Path;
            var manager = new ModManager(FileSystemPath.ForPrimaryUser("Mods"), default);

            // With an already cancelled token, Reload throws and records no mod. The same manager
            // then reloads normally and finds Pack, so the cancelled run did not leave it
            // unusable.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => manager.Reload(true, new CancellationToken(true)).AsTask());
            Assert.Empty(manager.mods);

            await manager.Reload(true, CancellationToken.None);
            Assert.Equal("Pack", Assert.Single(manager.mods).name);
        }

        [Fact]
        public async Task AnimationRaisesTriggersOnTheirFramesAndCompletesAtItsEnd()
        {
            // "attack" has four frames, with "hit" on frame 2.
            using var user = new UserFolder()
                .Write("Mods/Pack/knight.sprite", "{ \"animations\": { \"attack\": { \"frames\": 4, \"triggers\": { \"hit\": 2 } } } }")
                .Write("Mods/Pack/knight.png", UserFolder.Png(32, 48))
                .Write("Mods/Pack/knight_teamcolor.png", UserFolder.Png(32, 48));
            FileSystemPath.PrimaryUserRoot = user.Path;

            var events = await EngineLoop.Run(async () =>
            {
                var mod = new FolderMod(FileSystemPath.ForPrimaryUser("Mods/Pack"));
                var behavior = await SpriteGenerator.Generate(mod, "knight", Resources.Load<Material>("Materials/CommanderSprite"));
                var events = new List<string>();
                var completed = new TaskCompletionSource<bool>();
                var start = Time.frameCount;
                // Each event is tagged with the number of frames since PlayAnimation.
                behavior.OnAnimationTrigger += x => events.Add($"{x}@{Time.frameCount - start}");
                behavior.OnAnimationComplete += x =>
                {
                    events.Add($"{x} complete@{Time.frameCount - start}");
                    // Completion records whether the behavior still counts as playing at that
                    // moment; the test expects false.
                    completed.SetResult(behavior.IsPlaying);
                };

                behavior.PlayAnimation("attack");
                Assert.False(await completed.Task);
                return events;
            });

            // For the four-frame animation, "hit" arrives 2 frames after start and completion 3
            // frames after.
            Assert.Equal(new[] { "hit@2", "attack complete@3" }, events);
        }

        private static async UniTask FailNextFrame()
        {
            // It waits one frame before throwing, so the failure happens after FromUniTask has
            // returned and the Wait callback is registered.
            await new AsyncTaskProcessor().WaitForNextFrame(1).ToUniTask();
            throw new InvalidOperationException();
        }
    }
}
