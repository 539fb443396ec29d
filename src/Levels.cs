/*
 * Holds the level tree (sections containing groups containing levels), built from a flat scene
 * list and a curriculum. Per-level progress is stored in PlayerPrefs as JSON keyed by scene name.
 * PersistentLevelInfo is the serialised progress for one level, and LevelsGroup and LevelsSection
 * roll up counts and defused flags from their children. Iterator is a value-type cursor of
 * section, group and level indices that walks the tree in order, and FindLevelIndex uses it to
 * search. Saving flattens every level's stats into a list, and loading matches entries back by
 * scene name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class PersistentLevelInfo
{
    public enum Access
    {
        Unavailable,
        Completed,
        Aced,
    }
    public Access CurrentAccess;
    public int TotalAttempts;
    public int TotalDeaths;
    public bool Rewarded;

    /// <summary>
    /// A new record starts in the reset state: unavailable, zero counts, not rewarded.
    /// </summary>
    public PersistentLevelInfo()
    {
        Reset();
    }

    /// <summary>
    /// Completed and Aced both count as defused; only Unavailable does not.
    /// </summary>
    public bool Defused {
        get {
            return CurrentAccess == Access.Aced || CurrentAccess == Access.Completed;
        }
    }

    public void Reset()
    {
        CurrentAccess = Access.Unavailable;
        TotalAttempts = 0;
        TotalDeaths = 0;
        Rewarded = false;
    }
}

public class LevelInfo
{
    public string SceneName;
    public int SceneBuildIndex;
    public Sprite BoardSprite;
    public Color BorderColor;

    public PersistentLevelInfo Stats;
}

public class LevelsGroup
{
    public Color BackgroundColor;
    public List<LevelInfo> Levels = new List<LevelInfo>();
    public bool IsTutorial;

    public bool HasDefusedLevels {
        get {
            // Follows LINQ's empty-case rules: a group with no levels has no defused levels yet
            // counts as having defused all of them.
            return Levels.Any(lvl => lvl.Stats.Defused);
        }
    }
    public bool HasDefusedAllLevels {
        get {
            return Levels.All(lvl => lvl.Stats.Defused);
        }
    }
    public int LevelCount {
        get { return Levels.Count; }
    }
    public int DefusedLevelCount {
        get { return Levels.Where(lvl => lvl.Stats.Defused).Count(); }
    }
}
public class LevelsSection
{
    public string Title;
    public string Description;
    public Sprite Board;
    public List<LevelsGroup> Groups = new List<LevelsGroup>();

    public bool HasDefusedLevels {
        get {
            return Groups.Any(grp => grp.HasDefusedLevels);
        }
    }
    public bool HasDefusedAllLevels {
        get {
            // By the same rule, a section with no groups counts as fully defused.
            return Groups.All(grp => grp.HasDefusedAllLevels);
        }
    }
    public int LevelCount {
        get {
            return Groups.Sum(grp => grp.LevelCount);
        }
    }
    public int DefusedLevelCount {
        get {
            return Groups.Sum(grp => grp.DefusedLevelCount);
        }
    }
}
public class Levels
{
    public List<LevelsSection> Sections = new List<LevelsSection>();

    private static string _levelStatsKey = "LevelStats";

    public void LoadPersistentData()
    {
        // Stats are applied only when parsing returns an object; otherwise the current stats stay
        // as they are.
        var statsJson = PlayerPrefs.GetString(_levelStatsKey, string.Empty);
        var flatStats = JsonUtility.FromJson<FlatLevelStats>(statsJson);
        if (flatStats != null)
        {
            InsertFlatLevelStats(flatStats);
        }
    }
    public void SavePersistentData()
    {
        // Stores one scene-name and stats pair per level, in tree order.
        var flatStats = ExtractFlatLevelStats();
        var json = JsonUtility.ToJson(flatStats);
        PlayerPrefs.SetString(_levelStatsKey, json);
    }
    public void ResetPersistentData()
    {
        // Resets each level's stats in place, then writes the cleared state to PlayerPrefs at
        // once.
        foreach (var lvl in AllLevels())
        {
            lvl.Stats.Reset();
        }
        SavePersistentData();
    }

    /// <summary>
    /// Walks the build's level list once, in order. A new section opens when a scene matches the
    /// next section's FirstSceneName, and a new group opens when a scene matches the next group's
    /// FirstSceneName in the current section; each level joins the latest group. For example, with
    /// sections starting at A and D, and groups in the first section starting at A and C, the
    /// scenes A, B, C, D give section 1 groups {A, B} and {C}, and section 2 starts with D. The
    /// first scene must open the first section and group.
    /// </summary>
    public static Levels CreateFromBuildInfo(LevelsBuildInfo info, Curriculum curriculum)
    {
        var levels = new Levels();

        int sectionIndex = -1;
        int groupIndex = -1;
        Curriculum.SectionInfo curSectionInfo  = null;
        Curriculum.SectionInfo.GroupInfo curGroupInfo = null;
        LevelsSection newSection = null;
        LevelsGroup newGroup = null;

        foreach (var lvl in info.Levels)
        {
            // Only the next section in curriculum order is checked, so section starts must appear
            // in that order in the level list.
            if ((sectionIndex < (curriculum.Sections.Length-1)) && lvl.SceneName == curriculum.Sections[sectionIndex + 1].FirstSceneName)
            {
                // New section
                sectionIndex++;
                // Group matching restarts at the new section's first group.
                groupIndex = -1;
                curSectionInfo = curriculum.Sections[sectionIndex];

                newSection = new LevelsSection();
                newSection.Board = curSectionInfo.SectionBoard;
                newSection.Title = curSectionInfo.SectionTitle;
                newSection.Description = curSectionInfo.SectionDescription;
                
                levels.Sections.Add(newSection);
            }

            if ((groupIndex < (curSectionInfo.Groups.Length-1)) && lvl.SceneName == curSectionInfo.Groups[groupIndex + 1].FirstSceneName)
            {
                // New group
                groupIndex++;
                curGroupInfo = curSectionInfo.Groups[groupIndex];

                newGroup = new LevelsGroup();
                newGroup.BackgroundColor = curGroupInfo.SectionBorderColor;
                newGroup.IsTutorial = curGroupInfo.IsTutorial;
                newSection.Groups.Add(newGroup);
            }

            // set these indices in the level.
            LevelInfo newLevel = new LevelInfo();
            newLevel.SceneBuildIndex = lvl.SceneBuildIndex;
            newLevel.SceneName = lvl.SceneName;
            newLevel.BoardSprite = lvl.BoardSprite;
            // A level's border colour is copied from its group's background colour at build time.
            newLevel.BorderColor = newGroup.BackgroundColor;
            // Fresh stats here; LoadPersistentData later replaces them by scene name.
            newLevel.Stats = new PersistentLevelInfo();

            newGroup.Levels.Add(newLevel);
        }

        return levels;
    }

    /// <summary>
    /// Indexes straight into the lists, so the -1 not-found iterator throws here.
    /// </summary>
    public LevelInfo this[Iterator index]
    {
        get
        {
            var sectionInfo = Sections[index.Section];
            var groupInfo = sectionInfo.Groups[index.Group];
            return groupInfo.Levels[index.Level];
        }
    }

    public IEnumerable<LevelInfo> AllLevels()
    {
        foreach (var curSection in Sections)
        {
            foreach (var curGroup in curSection.Groups)
            {
                foreach (var curLevel in curGroup.Levels)
                {
                    yield return curLevel;
                }
            }
        }
    }

    public int TotalLevelCount()
    {
        return Sections.Sum((LevelsSection sec) => {
            return sec.Groups.Sum((LevelsGroup g) => {
                return g.Levels.Count;
            });
        });
    }

    /// <summary>
    /// Starts before the first level and returns the first match in tree order; with no match it
    /// returns a -1 iterator bound to this tree, equal to GetIterator().
    /// </summary>
    public Iterator FindLevelIndex(System.Func<LevelInfo, bool> predicate)
    {
        var searchResult = GetIterator();
        while (searchResult.MoveNext())
        {
            if (predicate(searchResult.CurrentLevel)) {
                return searchResult;
            }
        }
        return new Iterator(this, -1, -1, -1);
    }

    public Iterator FindFirstUnsolvedLevelIndex()
    {
        return FindLevelIndex(lvl => !lvl.Stats.Defused);
    }

    public Iterator FindFirstRewardedLevel()
    {
        return FindLevelIndex(lvl => lvl.Stats.Rewarded);
    }

    /// <summary>
    /// Points before the first level; one MoveNext brings it to First.
    /// </summary>
    public Iterator GetIterator()
    {
        return new Iterator(this, -1, -1, -1);
    }

    public Iterator First {
        get {
            return new Iterator(this, 0, 0, 0);
        }
    }

    public Iterator Last {
        get {
            var sectionInfo = ListExtensions.Last(Sections);
            var groupInfo = ListExtensions.Last(sectionInfo.Groups);
            // Indices of the final level in the final group of the final section.
            return new Iterator(this, Sections.Count - 1, sectionInfo.Groups.Count - 1, groupInfo.Levels.Count - 1);
        }
    }

    private FlatLevelStats ExtractFlatLevelStats()
    {
        var ret = new FlatLevelStats();
        foreach (var lvl in AllLevels())
        {
            ret.AllStats.Add(new FlatLevelStats.NameAndStats() { SceneName = lvl.SceneName, Stats = lvl.Stats });
        }
        return ret;
    }
    /// <summary>
    /// Entries whose scene name matches no level are dropped, and levels with no entry keep their
    /// fresh stats; each entry rescans all levels.
    /// </summary>
    private void InsertFlatLevelStats(FlatLevelStats stats)
    {
        foreach (var stat in stats.AllStats)
        {
            var lvl = AllLevels().FirstOrDefault((LevelInfo inf) => {
                return inf.SceneName == stat.SceneName;
            });
            if (lvl != null)
            {
                lvl.Stats = stat.Stats;
            }
        }
    }

    // The animators' SolveState values, as LevelSelectImage sets them.
    public class LevelStats
    {
        public enum SolveState { Locked, Next, Solved }
    }

    [System.Serializable]
    public class FlatLevelStats
    {
        [System.Serializable]
        public class NameAndStats
        {
            public string SceneName;
            public PersistentLevelInfo Stats;
        }
        public List<NameAndStats> AllStats = new List<NameAndStats>();
    }

    public struct Iterator
    {
        /// <summary>
        /// Levels being null marks an unbound iterator; -1 indices mark the position before the
        /// start.
        /// </summary>
        public Levels Levels;
        public int Section;
        public int Group;
        public int Level;

        public Iterator(Levels levels, int section, int group, int level)
        {
            Levels = levels;
            Section = section;
            Group = group;
            Level = level;
        }

        public override bool Equals(object obj)
        {
            // Equality compares the Levels reference by identity plus all three indices, so
            // iterators over different trees differ even at the same position.
            return obj is Iterator && this == (Iterator)obj;
        }

        public bool GreaterEqual(Iterator iterator)
        {
            // Lexicographic order by section, then group, then level: (1,0,0) is greater or equal
            // to (0,5,9).
            if (this.Section > iterator.Section) { return true; }
            if (this.Section < iterator.Section) { return false; }
            if (this.Group > iterator.Group) { return true; }
            if (this.Group < iterator.Group) { return false; }
            return this.Level >= iterator.Level;
        }

        public override int GetHashCode()
        {
            return (Levels == null ? 0 : Levels.GetHashCode()) ^ Section.GetHashCode() ^ Group.GetHashCode() ^ Level.GetHashCode();
        }

        public static bool operator ==(Iterator x, Iterator y)
        {
            return x.Levels == y.Levels && x.Section == y.Section && x.Group == y.Group && x.Level == y.Level;
        }
        public static bool operator !=(Iterator x, Iterator y)
        {
            return !(x == y);
        }

        /// <summary>
        /// From the begin position it jumps to (0,0,0) without checking that the tree has levels.
        /// Otherwise it tries the next level in the group, then the next group if that group has
        /// levels, then the next section if its first group has levels. When none of these applies,
        /// it returns false and keeps its position. For example, at the last level of group 0 with
        /// group 1 empty, it stops even if later groups have levels.
        /// </summary>
        public bool MoveNext()
        {
            bool ret = false;
            if (Levels != null)
            {
                if (IsBegin)
                {
                    Section = 0;
                    Group = 0;
                    Level = 0;
                    ret = true;
                }
                else
                {
                    var sectionInfo = Levels.Sections[Section];
                    var groupInfo = sectionInfo.Groups[Group];
                    if (Level < (groupInfo.Levels.Count - 1))
                    {
                        Level++;
                        ret = true;
                    }
                    else
                    {
                        if (Group < (sectionInfo.Groups.Count - 1))
                        {
                            if (sectionInfo.Groups[Group + 1].Levels.Count > 0)
                            {
                                Group++;
                                Level = 0;
                                ret = true;
                            }
                        }
                        else
                        {
                            if ((Section < (Levels.Sections.Count - 1)) && Levels.Sections[Section + 1].Groups.Count > 0 && Levels.Sections[Section + 1].Groups[0].Levels.Count > 0)
                            {
                                Section++;
                                Group = 0;
                                Level = 0;
                                ret = true;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// These getters return null only when unbound; out-of-range indices such as -1 throw.
        /// </summary>
        public LevelsSection CurrentSection {
            get {
                if (Levels != null)
                {
                    return Levels.Sections[Section];
                }
                return null;
            }
        }
        public LevelsGroup CurrentGroup {
            get {
                if (Levels != null)
                {
                    return Levels.Sections[Section].Groups[Group];
                }
                return null;
            }
        }
        public LevelInfo CurrentLevel {
            get {
                if (Levels != null)
                {
                    return Levels.Sections[Section].Groups[Group].Levels[Level];
                }
                return null;
            }
        }

        /// <summary>
        /// Unbinds the tree as well, so afterwards IsBegin is false and MoveNext returns false.
        /// </summary>
        public void Reset()
        {
            Levels = null;
            Section = -1;
            Group = -1;
            Level = -1;
        }

        public bool IsBegin {
            get {
                return Levels != null && Section == -1 && Group == -1 && Level == -1;
            }
        }
        public bool IsFirst {
            get {
                return Levels != null && Section == 0 && Group == 0 && Level == 0;
            }
        }
        public bool IsLastInSection {
            get {
                // True only at the last level of the last group in the current section; it needs a
                // bound iterator at a valid position.
                return Group == CurrentSection.Groups.Count - 1 && Level == CurrentGroup.Levels.Count - 1;
            }
        }

        public override string ToString()
        {
            return "(" + Section + "," + Group + "," + Level + ")";
        }
    }
}
