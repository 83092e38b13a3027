// Stand-in for Utage's scenario commands and rows (Utage is not available here): rows are parsed into commands,
// the project's custom commands come from the OnCreateCustomCommandFromID hook.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Utage
{
    public enum AdvColumnName
    {
        Command, Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Text,
    }

    public class StringGridRow
    {
        readonly Dictionary<string, int> columns;
        readonly string[] cells;
        readonly int rowIndex;

        internal StringGridRow(Dictionary<string, int> columns, string[] cells, int rowIndex)
        {
            this.columns = columns;
            this.cells = cells;
            this.rowIndex = rowIndex;
        }

        internal string GetCell(string name)
        {
            int i;
            return columns.TryGetValue(name, out i) && i < cells.Length ? cells[i].Trim() : "";
        }

        public bool TryParseCell<T>(string name, out T value)
        {
            value = default(T);
            string cell = GetCell(name);
            if (cell.Length == 0) return false;
            try { value = (T)Convert.ChangeType(cell, typeof(T), CultureInfo.InvariantCulture); }
            catch (Exception) { return false; }
            return true;
        }

        public override string ToString() { return "row " + rowIndex + ": " + string.Join("\t", cells); }
    }

    public abstract class AdvCommand
    {
        protected AdvCommand(StringGridRow row) { RowData = row; }

        public StringGridRow RowData { get; }

        internal virtual bool WaitsForInput { get { return false; } }

        public abstract void DoCommand(AdvEngine engine);

        public T ParseCell<T>(AdvColumnName name)
        {
            T value;
            if (!RowData.TryParseCell(name.ToString(), out value))
                throw new FormatException("Utage: cell " + name + " is empty or invalid in " + RowData);
            return value;
        }

        public T ParseCellOptional<T>(AdvColumnName name, T defaultValue)
        {
            T value;
            return RowData.TryParseCell(name.ToString(), out value) ? value : defaultValue;
        }
    }

    // A text line: shown (logged), then the engine waits for input (UiManager.IsInputTrig) or skip.
    public class AdvCommandText : AdvCommand
    {
        public AdvCommandText(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
        }

        internal override bool WaitsForInput { get { return true; } }

        public override void DoCommand(AdvEngine engine)
        {
            string name = ParseCellOptional(AdvColumnName.Arg1, "");
            Debug.Log("[Adv] " + (name.Length > 0 ? name + ": " : "") + ParseCellOptional(AdvColumnName.Text, ""));
        }
    }

    // "Param" row: Arg1 is "name=integer".
    class AdvCommandParam : AdvCommand
    {
        public AdvCommandParam(StringGridRow row) : base(row) { }

        public override void DoCommand(AdvEngine engine)
        {
            var parts = ParseCell<string>(AdvColumnName.Arg1).Split('=');
            engine.Param.SetParameterInt(parts[0].Trim(), int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }
    }

    class AdvCommandEndScenario : AdvCommand
    {
        public AdvCommandEndScenario(StringGridRow row) : base(row) { }

        /// <summary>
        /// Does nothing when run, unlike Utage, where this command ends the scenario.
        /// </summary>
        public override void DoCommand(AdvEngine engine) { }
    }

    public abstract class AdvCustomCommandManager : MonoBehaviour
    {
        public abstract void OnBootInit();

        public abstract void OnClear();
    }

    public static class AdvCommandParser
    {
        public delegate void CreateCustomCommandFromID(string id, StringGridRow row, AdvSettingDataManager dataManager, ref AdvCommand command);

        public static CreateCustomCommandFromID OnCreateCustomCommandFromID;

        internal static AdvCommand CreateCommand(StringGridRow row, AdvSettingDataManager dataManager)
        {
            string id = row.GetCell(AdvColumnName.Command.ToString());
            if (id.StartsWith("//", StringComparison.Ordinal)) return null;
            if (id.Length == 0)
            {
                if (row.GetCell(AdvColumnName.Text.ToString()).Length == 0) return null;
                id = "Text";
            }
            AdvCommand command = null;
            if (OnCreateCustomCommandFromID != null) OnCreateCustomCommandFromID(id, row, dataManager, ref command);
            if (command != null) return command;
            switch (id)
            {
                case "Text": return new AdvCommandText(row, dataManager);
                case "Param": return new AdvCommandParam(row);
                case "EndScenario": return new AdvCommandEndScenario(row);
            }
            Debug.LogWarning("Utage: unknown command " + id + " skipped (" + row + ")");
            return null;
        }
    }

    public class LetterBoxCamera : MonoBehaviour
    {
        /// <summary>
        /// These values are only stored and change nothing on screen, unlike Utage, whose letterbox
        /// camera fits the view to its width and height limits.
        /// </summary>
        public bool IsFlexible { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
    }
}
