using UnityEngine;

namespace Example
{
    /// <summary>The build list: scene 0 is the MetaGame scene, then the level scenes by build index.</summary>
    public static class Scenes
    {
        public const string Main = "MetaGame";

        public const string WiresIntro = "WiresIntro";
        public const string FirstBombWithAndGates = "FirstBombWithAndGates";
        public const string ClockBomb2 = "ClockBomb2";
        public const string ClockBomb = "ClockBomb";

        /// <summary>The level scenes in build order: Levels[i] has build index i + 1.</summary>
        public static readonly string[] Levels = { WiresIntro, FirstBombWithAndGates, ClockBomb2, ClockBomb };

        public static void RegisterAll()
        {
            Host.RegisterScene(Main, 0, MetaGameScene.Build);
            Host.RegisterScene(WiresIntro, 1, LevelScenes.WiresIntro);
            Host.RegisterScene(FirstBombWithAndGates, 2, LevelScenes.FirstBombWithAndGates);
            Host.RegisterScene(ClockBomb2, 3, LevelScenes.ClockBomb2);
            Host.RegisterScene(ClockBomb, 4, LevelScenes.ClockBomb);
        }
    }
}
