// Stand-in for Unity's Application, Cursor, Screen and Microphone, with one stand-in display and
// microphone.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Comes from the GAME_DATA_DIR variable or a folder under the user profile, where Unity
        /// builds the path from the company and product names.
        /// </summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("GAME_DATA_DIR") is { Length: > 0 } dir
                ? dir
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");

        /// <summary>Not Unity's: true once Quit was called; the example's loop ends then.</summary>
        public static bool QuitRequested { get; private set; }

        public static void Quit()
        {
            if (QuitRequested)
                return;

            QuitRequested = true;
            quitting?.Invoke();

            foreach (GameObject root in SceneManagement.SceneManager.AllRootObjects())
                Runtime.DestroyNow(root);
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct RectInt
    {
        public Vector2Int position;
        public int width;
        public int height;
    }

    public struct DisplayInfo
    {
        public string name;
        public int width;
        public int height;
        public RectInt workArea;
    }

    public static class Screen
    {
        public static void GetDisplayLayout(List<DisplayInfo> displays)
        {
            displays.Clear();
            displays.Add(new DisplayInfo
            {
                name = "Stand-in Display",
                width = 1920,
                height = 1080,
                workArea = new RectInt { width = 1920, height = 1040 }
            });
        }

        /// <summary>
        /// Ignores both arguments and returns an already finished operation, so the window does not
        /// move.
        /// </summary>
        public static AsyncOperation MoveMainWindowTo(ref DisplayInfo display, Vector2Int position)
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }

    public static class Microphone
    {
        public static string[] devices => new[] { "Stand-in Microphone" };
    }
}
