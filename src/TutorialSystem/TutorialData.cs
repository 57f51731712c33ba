using System;

namespace TutorialSystem
{
    [Serializable]
    public struct TutorialData
    {
        /// <summary>
        /// Empty array means no pages.
        /// </summary>
        public TutorialText[] tutorialTexts; // each index is page of text
    }
}
