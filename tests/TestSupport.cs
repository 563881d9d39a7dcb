using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A user storage folder made for one test: Mods/ and ModIO/ are written under it.
    /// </summary>
    public sealed class UserFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mods-test-" + Guid.NewGuid().ToString("N"));

        public UserFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public UserFolder Write(string relativePath, string text)
        {
            return Write(relativePath, System.Text.Encoding.UTF8.GetBytes(text));
        }

        public UserFolder Write(string relativePath, byte[] bytes)
        {
            var fullPath = System.IO.Path.Combine(Path, relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath));
            File.WriteAllBytes(fullPath, bytes);
            return this;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }

        /// <summary>
        /// The header of a PNG image of the given size, which is all that is read of it.
        /// </summary>
        public static byte[] Png(int width, int height)
        {
            var bytes = new byte[33];
            new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(bytes, 0);
            bytes[18] = (byte)(width >> 8);
            bytes[19] = (byte)width;
            bytes[22] = (byte)(height >> 8);
            bytes[23] = (byte)height;
            return bytes;
        }
    }

    public static class ConsoleOutput
    {
        /// <summary>
        /// Runs the action and returns what it, and the engine loop meanwhile, wrote to the console.
        /// </summary>
        public static string Of(Action action)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(writer));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return writer.ToString();
        }
    }
}
