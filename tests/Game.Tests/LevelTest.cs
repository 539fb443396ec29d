using System;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Plays one level script through MetaGame as the curriculum's first level: its scene holds a board
    /// of real parts and the script on an object tagged "GameScript", MetaGame plays it (PlayLevel), the
    /// ready message is dismissed, and the result lands in that level's stats.
    /// </summary>
    public abstract class LevelTest : StartTest
    {
        /// <summary>
        /// Every public field of the script that names the board, a part, a marker or a tutorial square
        /// gets one (parts made and left unwired); wire finishes the board as the level needs.
        /// </summary>
        protected static T Play<T>(Action<Board, T> wire = null) where T : GameScriptBehaviour
        {
            T script = null;
            Player.Start();
            Host.RegisterScene(Scenes.WiresIntro, 1, () =>
            {
                var board = new Board("Level Board");
                board.Circuit.Set("_Heartbeats", false);
                script = new GameObject("Level Script") { tag = "GameScript" }.AddComponent<T>();
                foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var type = field.FieldType;
                    if (type == typeof(Circuit)) field.SetValue(script, board.Circuit);
                    else if (typeof(CircuitElement).IsAssignableFrom(type))
                        field.SetValue(script, typeof(Board).GetMethod("Add").MakeGenericMethod(type).Invoke(board, new object[] { field.Name, null }));
                    else if (type == typeof(RectTransform)) field.SetValue(script, new GameObject(field.Name, typeof(RectTransform)).transform);
                    else if (type == typeof(TutorialSquare)) field.SetValue(script, new GameObject(field.Name, typeof(Animator), typeof(FollowTransform)).AddComponent<TutorialSquare>());
                }
                wire?.Invoke(board, script);
                board.Activate();
            });
            Meta.PlayLevel(Meta.Levels.First);
            Do("wait 1");
            Do("click Ready");
            return script;
        }

        /// <summary>Win once the level is defused, Lose once a death is counted, else null.</summary>
        protected static WinLoseState? Result
        {
            get
            {
                var stats = Meta.Levels.AllLevels().First().Stats;
                return stats.Defused ? WinLoseState.Win : stats.TotalDeaths > 0 ? WinLoseState.Lose : (WinLoseState?)null;
            }
        }

        /// <summary>A pin the test drives, wired to a part's input.</summary>
        protected static ControlablePin Drive(Board board, CircuitElement target, int connector = 0)
        {
            var pin = board.Add<ControlablePin>("Drive " + target.name);
            board.Connect(pin, target, connector);
            return pin;
        }
    }
}
