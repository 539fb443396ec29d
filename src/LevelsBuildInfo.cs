/*
 * Asset listing the levels in order; Levels.CreateFromBuildInfo splits this list into sections and
 * groups.
 */
using UnityEngine;

public class LevelsBuildInfo : ScriptableObject {

    [System.Serializable]
    public class Level
    {
        public string SceneName;
        public int SceneBuildIndex;
        public Sprite BoardSprite;
    }

    public Level[] Levels;
}
