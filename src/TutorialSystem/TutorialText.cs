using System;
using UnityEngine;

namespace TutorialSystem
{
    [Serializable]
    public struct TutorialText
    {
        /// <summary>
        /// Every page should hold the same number of entries.
        /// </summary>
        [TextArea] public string[] tutorialText; // the text in this list must be equal
    }
}
