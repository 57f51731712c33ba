/*
 * Groups a skill's detail, main and addition attributes into one serializable record.
 */
using System;

namespace SkillSystem
{
    [Serializable]
    public class SkillAttribute
    {
        public DetailAttribute DetailAttribute;
        public MainAttribute MainAttribute;
        public AdditionAttribute AdditionAttribute;
    }
}
