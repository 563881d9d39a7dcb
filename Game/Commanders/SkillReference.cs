/*
 * Refers to a skill by type and level, the form in which commander definitions list their skills,
 * and names the skill pools a commander draws from.
 */
using System;

namespace SongsOfConquest.Common.Skills
{
    public enum SkillTypes
    {
        Command,
        Tactics
    }

    public enum SkillPoolTypes
    {
        Standard,
        Scholar
    }

    [Serializable]
    public struct SkillReference
    {
        public SkillTypes Type;
        public int Level;

        public SkillReference(SkillTypes type, int level)
        {
            Type = type;
            Level = level;
        }
    }
}
