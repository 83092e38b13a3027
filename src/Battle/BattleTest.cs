/*
 * Holds battle request settings on a scene singleton: a URL format, a flag for sending commands as
 * strings, and a table mapping each BattleCommand to its command string. The static accessors read
 * these values from the instance and fall back to built-in defaults when no instance exists. The
 * editor Reset callback fills the table with one entry per enum value, named in lowercase.
 * EnumToStringCommand reads that table and uses the lowercase enum name whenever no usable entry
 * is found.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Battle
{
    public class BattleTest : SingletonMonoBehaviour<BattleTest>
    {
        [SerializeField]
        private bool useStringCommand;

        [SerializeField]
        private CommandConfig[] commandConfigTable;

        [Serializable]
        public class CommandConfig
        {
            public BattleCommand enumCommand;

            public string stringCommand;
        }

        [SerializeField]
        private string battleSceneName = "Battle";

        [SerializeField]
        private string urlFormat = "battles/{0}?command={1}&select_id={2}&place={3}";

        private static bool isInstanceCached;

        private static BattleTest instanceCache;

        /// <summary>
        /// The first read stores Instance and marks it as cached even when the result is null. An
        /// instance that appears later is therefore not seen by URLFormat or UseStringCommand.
        /// </summary>
        private static BattleTest InstanceCache
        {
            get
            {
                if (!isInstanceCached)
                {
                    instanceCache = Instance;
                    isInstanceCached = true;
                }
                return instanceCache;
            }
        }

        public static string URLFormat
        {
            get
            {
                // Without an instance, the same default format as the serialized field is
                // returned.
                return (!(InstanceCache == null)) ? InstanceCache.urlFormat : "battles/{0}?command={1}&select_id={2}&place={3}";
            }
        }

        public static bool UseStringCommand
        {
            get
            {
                return (!(InstanceCache == null)) ? InstanceCache.useStringCommand : false;
            }
        }

        private void Reset()
        {
            commandConfigTable = new CommandConfig[Enum.GetNames(typeof(BattleCommand)).Length];
            int index = 0;
            foreach (BattleCommand value in Enum.GetValues(typeof(BattleCommand)))
            {
                commandConfigTable[index] = new CommandConfig
                {
                    enumCommand = value,
                    stringCommand = BattleCommandToLowerString(value)
                };
                index++;
            }
        }

        private static string BattleCommandToLowerString(BattleCommand enumCommand)
        {
            return enumCommand.ToString().ToLower();
        }

        public static string EnumToStringCommand(BattleCommand enumCommand)
        {
            string result;
            if (Instance == null)
            {
                result = BattleCommandToLowerString(enumCommand);
            }
            else
            {
                // Reads Instance directly rather than the cache. With duplicate entries the first
                // match wins. A missing entry and an entry whose string is null or empty both give
                // enumCommand.ToString().ToLower().
                CommandConfig commandConfig = Instance.commandConfigTable.FirstOrDefault((CommandConfig x) => x.enumCommand == enumCommand);
                if (commandConfig == null)
                {
                    result = BattleCommandToLowerString(enumCommand);
                }
                else if (string.IsNullOrEmpty(commandConfig.stringCommand))
                {
                    result = BattleCommandToLowerString(enumCommand);
                }
                else
                {
                    result = commandConfig.stringCommand;
                }
            }
            return result;
        }
    }
}
