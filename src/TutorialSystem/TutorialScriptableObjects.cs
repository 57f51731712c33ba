/*
 * Editor-creatable ScriptableObject asset that holds the array of TutorialData entries for a
 * tutorial.
 */
using UnityEngine;

namespace TutorialSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/TutorialScriptableObjects", order = 1)]
    public class TutorialScriptableObjects : ScriptableObject
    {
        public TutorialData[] tutorialDatas;
    }
}
