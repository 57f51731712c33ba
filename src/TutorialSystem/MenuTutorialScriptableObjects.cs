/*
 * Tutorial data asset that adds an array of tutorial names to the inherited list of tutorial
 * entries.
 */
using UnityEngine;

namespace TutorialSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/MenuTutorialScriptableObjects", order = 1)]
    public class MenuTutorialScriptableObjects : TutorialScriptableObjects
    {
        public string[] tutorialName;
    }
}
