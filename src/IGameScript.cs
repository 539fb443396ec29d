using UnityEngine;
using System;

/// <summary>
/// What MetaGame calls on the level script it finds in a level scene.
/// </summary>
public interface IGameScript
{
    bool DisplayFastForward { get; }
    bool KeepMusicFromPreviousLevel { get; }
    AudioClip LevelTrack { get; }

    Coroutine RunReadyScript(bool isLastInSection);
    Coroutine RunScript(Action<WinLoseState> winLoseCallback);
    Coroutine RunPostScript(bool victory, bool isLastInSection);
}
