/*
 * Hosts a nullable date picker as a DataGridView cell editor. The grid pushes text in through
 * EditingControlFormattedValue, reads it back through GetEditingControlFormattedValue, and styles
 * the control through ApplyCellStyleToEditingControl. Every value change marks the current cell
 * dirty so the grid picks up the edit.
 */
using System;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    internal class NullableDateTimePickerEditingControl : NullableDateTimePicker, IDataGridViewEditingControl
    {
        /// <summary>
        /// New editors start in short-date format with no value, so an empty cell shows empty text.
        /// </summary>
        public NullableDateTimePickerEditingControl()
        {
            Format = DateTimePickerFormat.Short;
            Value = null;
        }

        public object EditingControlFormattedValue
        {
            get
            {
                // Null and DBNull both show as empty text, so a cleared date comes back blank
                // rather than as a default date.
                if (Value == null || Value == DBNull.Value)
                    return string.Empty;
                else
                if (Value is DateTime)
                {
                    if (Format == DateTimePickerFormat.Short)
                        return ((DateTime)Value).ToShortDateString();
                    else
                    if (Format == DateTimePickerFormat.Long)
                        return ((DateTime)Value).ToLongDateString();
                    else
                    if (Format == DateTimePickerFormat.Time)
                        return ((DateTime)Value).ToShortTimeString();
                    else
                    if (Format == DateTimePickerFormat.Custom)
                        return ((DateTime)Value).ToString(CustomFormat);
                }
                // Reached for values that are not dates and for a date whose Format matches none
                // of the four cases.
                return Value.ToString();
            }
            set
            {
                // Only strings are taken, and any other input leaves Value as it was. Text that
                // does not parse as a date clears Value to null instead of raising an error.
                if (value is string)
                {
                    if (DateTime.TryParse(value.ToString(), out DateTime t))
                        Value = t;
                    else
                        Value = null;
                }
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            CalendarForeColor = dataGridViewCellStyle.ForeColor;
            CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Modifier bits are masked off, so Shift+Up still counts as Up. These navigation keys
            // stay with the editor; every other key is left to the grid.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Left:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return false;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange { get { return false; } }

        public DataGridView EditingControlDataGridView { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor { get { return Cursor; } }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            // The flag and the dirty notice come before the base call, so handlers of the base
            // event already see the cell as dirty.
            EditingControlValueChanged = true;
            if (EditingControlDataGridView != null)
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }
    }
}
