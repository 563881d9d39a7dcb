using System;
using System.Threading.Tasks;
using Fennelia.Utilities;
using SongsOfConquest.Client.Menu.Loading;
using SongsOfConquest.Client.Menu.Popup;
using UnityEngine;

namespace SongsOfConquest.Client.Menu
{
    public interface IMenuSystem
    {
        SceneLoader SceneLoader { get; }
    }

    /// <summary>
    /// Menus on the console: a question is printed and answered with a line, "y" for yes and
    /// anything else for no.
    /// </summary>
    public class MenuSystem : IMenuSystem, IPopup
    {
        private readonly IAsyncTaskProcessor _asyncTaskProcessor;

        public SceneLoader SceneLoader { get; }

        public MenuSystem(SceneLoader sceneLoader, IAsyncTaskProcessor asyncTaskProcessor)
        {
            SceneLoader = sceneLoader;
            _asyncTaskProcessor = asyncTaskProcessor;
        }

        public Async<PopupResult> AskQuestion(string title, string text, string yes, string no)
        {
            Debug.Log($"{title}\n{text}\n[y] {yes} / [n] {no}");
            var reader = Console.In;
            var result = new Async<PopupResult>();
            WaitForAnswer(Task.Run(() => reader.ReadLine()), result);
            return result;
        }

        /// <summary>
        /// Checks the answer once a frame, so the loop stays busy until the line arrives.
        /// </summary>
        private void WaitForAnswer(Task<string> answer, Async<PopupResult> result)
        {
            if (!answer.IsCompleted)
            {
                _asyncTaskProcessor.WaitForNextFrame(1).Wait(() => WaitForAnswer(answer, result));
                return;
            }

            result.Complete(new PopupResult { Success = answer.Result?.Trim().ToLower() == "y" });
        }
    }
}
