// Part of the Unity engine stand-in: the host's side of the engine (what Unity's player does).
//
// EngineHost drives the stand-in. The host (example/, tests):
// - RegisterScene(name, builder): builder creates the scene's GameObjects when SceneManager.LoadScene(name)
//   runs (at the start of the next frame); scripts get Awake/OnEnable only after the builder returns.
//   Scenes' build index (OnLevelWasLoaded argument) is the order of registration.
// - Step() runs one frame: scene load, main-thread queue, Start, Update, Invoke, coroutines, Animator
//   clip events, WaitForEndOfFrame, end-of-frame destroys. Step(seconds) runs one frame after moving
//   the clock on by seconds. With UseRealTime (default) time follows the real clock; without it only
//   Step moves it (Step() by 1/60 s).
// - RunOnMainThread(action): thread-safe; the action runs on the next frame.
// - ApplicationPause(paused) sends OnApplicationPause(paused) to the active scripts (the app going to/coming
//   back from the background).
// - IsEditor backs Application.isEditor; QuitRequested is set by Application.Quit.
// - PlayerPrefsPath: the file PlayerPrefs live in; setting it rereads the values.
// - RegisterClip(state, length, events): a placeholder clip for an Animator state (or an Animation
//   state's length); its events "Name" or "Name(argument)" fire in order, event i of n at
//   length * (i + 1) / n after Play, calling Name on the GameObject's scripts.
// - Reset(): destroys every object and clears the engine's state (scenes, clips, time, queue, flags);
//   PlayerPrefsPath stays and its values are reread.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string prefsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GameClient", "PlayerPrefs.txt");

        public static bool UseRealTime { get; set; } = true;
        public static bool IsEditor { get; set; }
        public static bool QuitRequested { get; set; }

        public static string PlayerPrefsPath
        {
            get { return prefsPath; }
            set { prefsPath = value; PlayerPrefs.Reload(); }
        }

        public static void RegisterScene(string name, Action builder)
        {
            if (!Engine.sceneOrder.Contains(name)) Engine.sceneOrder.Add(name);
            Engine.scenes[name] = builder;
        }

        public static void RegisterClip(string state, float length, params string[] events)
        {
            Engine.clips[state] = new Engine.ClipData { length = length, events = events };
        }

        // A listener wired as the inspector wires it: a method of a scene object, with its arguments.
        public static void AddPersistentListener(Events.UnityEventBase unityEvent, Delegate call, params object[] args)
        {
            unityEvent.persistent.Add(new KeyValuePair<Delegate, object[]>(call, args));
        }

        public static void Step() { Engine.Frame(UseRealTime ? 0 : 1 / 60.0); }
        public static void Step(float seconds) { Engine.Frame(seconds); }

        public static void ApplicationPause(bool paused) { Engine.SendToActive("OnApplicationPause", paused); }

        public static void RunOnMainThread(Action action) { Engine.mainQueue.Enqueue(action); }

        public static void Reset()
        {
            Engine.Reset();
            UseRealTime = true;
            IsEditor = false;
            QuitRequested = false;
        }
    }
}
