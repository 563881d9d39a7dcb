/*
 * Holds a commander's numeric stats as serializable objects so Unity can store them inside
 * commander assets. Each stat wraps one integer, which reads back through OriginalValue and
 * changes only through Overwrite. CommanderStats groups seven stats, a set of five essences and a
 * list of owner statuses, and creates each of them up front so that none is null on a new
 * instance. Its getters return the stored objects themselves, so a change made through them lands
 * in the shared stats.
 */
using System;
using System.Collections.Generic;
using SongsOfConquest.Common.Bacterias;
using UnityEngine;

namespace SongsOfConquest.Common.Gamestate.Commander
{
    public interface ICommanderStats
    {
        CommanderStat Defense { get; }
        CommanderStat Offense { get; }
        CommanderStat Movement { get; }
        CommanderStat ViewRadius { get; }
        CommanderStat Command { get; }
        CommanderStat SpellDamagePowerPercent { get; }
        CommanderStat PillageBonusPercent { get; }
        CommanderEssences Essences { get; }
        List<BacteriaOwnerStatus> Statuses { get; }
    }

    [Serializable]
    public class CommanderStat
    {
        [SerializeField]
        private int _value;

        /// <summary>
        /// Returns the stored integer unchanged; a new stat reads 0 until it is overwritten or
        /// loaded.
        /// </summary>
        public int OriginalValue => _value;

        /// <summary>
        /// Replaces the value in place, so every holder of this object sees the new number.
        /// </summary>
        public void Overwrite(int value)
        {
            _value = value;
        }
    }

    [Serializable]
    public class CommanderEssences
    {
        public CommanderStat Order = new CommanderStat();
        public CommanderStat Creation = new CommanderStat();
        public CommanderStat Chaos = new CommanderStat();
        public CommanderStat Arcana = new CommanderStat();
        public CommanderStat Destruction = new CommanderStat();
    }

    [Serializable]
    public class CommanderStats : ICommanderStats
    {
        [SerializeField]
        private CommanderStat _defense = new CommanderStat();

        [SerializeField]
        private CommanderStat _offense = new CommanderStat();

        [SerializeField]
        private CommanderStat _movement = new CommanderStat();

        [SerializeField]
        private CommanderStat _viewRadius = new CommanderStat();

        [SerializeField]
        private CommanderStat _command = new CommanderStat();

        [SerializeField]
        private CommanderStat _spellDamagePowerPercent = new CommanderStat();

        [SerializeField]
        private CommanderStat _pillageBonusPercent = new CommanderStat();

        [SerializeField]
        private CommanderEssences _essences = new CommanderEssences();

        [SerializeField]
        private List<BacteriaOwnerStatus> _statuses = new List<BacteriaOwnerStatus>();

        public CommanderStat Defense => _defense;
        public CommanderStat Offense => _offense;
        public CommanderStat Movement => _movement;
        public CommanderStat ViewRadius => _viewRadius;
        public CommanderStat Command => _command;
        public CommanderStat SpellDamagePowerPercent => _spellDamagePowerPercent;
        public CommanderStat PillageBonusPercent => _pillageBonusPercent;
        public CommanderEssences Essences => _essences;
        /// <summary>
        /// Returns the list itself, so callers can add or remove statuses directly.
        /// </summary>
        public List<BacteriaOwnerStatus> Statuses => _statuses;
    }
}
