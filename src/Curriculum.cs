/*
 * Asset data listing curriculum sections, each with a board sprite, a title, a description and an
 * array of groups that hold a first scene name, a border color and a tutorial flag.
 */
using UnityEngine;

public class Curriculum : ScriptableObject {
  public SectionInfo[] Sections;

  [System.Serializable]
  public class SectionInfo {
    // Info
    public Sprite SectionBoard;
    [Multiline]
    public string SectionTitle;
    [Multiline]
    public string SectionDescription;

    [System.Serializable]
    public class GroupInfo {
      public string FirstSceneName;
      public Color SectionBorderColor = Color.white;
      public bool IsTutorial;
    }
    public GroupInfo[] Groups;

    /// <summary>
    /// Reads only the first group, so an empty Groups array throws IndexOutOfRangeException and a
    /// null one throws NullReferenceException.
    /// </summary>
    public string FirstSceneName {
      get { return Groups[0].FirstSceneName; }
    }
  }
}
