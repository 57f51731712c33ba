using System;
using AchievementSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The DebugController object of scene Main: its panel (each widget a child named after its field, so
    /// `click`/`type`/`choose FIELD` reach it) and the achievement panel with a blank Text per achievement, which
    /// DebugController fills.
    /// </summary>
    internal static class DebugPanel
    {
        public static DebugController Build()
        {
            GameObject go = Make.Obj("DebugController", (Transform)null, true, true);
            GameObject canvas = Make.Obj("DebugCanvas", go, true, true);
            GameObject achievements = Make.Obj("AchievementCanvas", go, true, true);
            foreach (AchievementEnum achievement in Enum.GetValues(typeof(AchievementEnum)))
                Make.Child<Text>(achievements, achievement.ToString());
            var controller = Make.Add<DebugController>(go, ("canvasGameObject", canvas), ("achievementCanvasGameObject", achievements));
            Host.FillPlaceholders(controller, canvas.transform);
            return controller;
        }
    }
}
