/*
 * Adapts ColorComboBox to the DataGridView editing contract. The grid sets the formatted value as
 * a colour name, and the control selects the matching entry. The selected colour's name is returned as the
 * formatted value, and the cell is flagged dirty whenever focus leaves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{

    internal class ColorComboBoxEditingControl : ColorComboBox, IDataGridViewEditingControl
    {
        // Constructor the hosting control
        public ColorComboBoxEditingControl()
        {
        }

        // Implements the IDataGridViewEditingControl.EditingControlFormattedValue property
        public object EditingControlFormattedValue
        {
            get
            {
                // The colour's name: the text cell's formatted value is a string, which ParseFormattedValue turns back into a Color.
                return Color.Name;
            }
            set
            {
                // FromName gives an unmatched colour for an unknown name, so the selection stays
                // unchanged. A null value throws inside the try and is ignored the same way.
                try { Color = Color.FromName(value.ToString()); } catch { }
            }
        }

        // Implements the IDataGridViewEditingControl.GetEditingControlFormattedValue method
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        // Implements the IDataGridViewEditingControl.ApplyCellStyleToEditingControl method
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Only the font follows the cell style.
            Font = dataGridViewCellStyle.Font;
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Modifiers are masked off. Navigation keys always stay with the drop-down, and any
            // other key goes to the editor only when the grid does not want it.
            switch (key & Keys.KeyCode)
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
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange { get { return false; } }

        public DataGridView EditingControlDataGridView { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor { get { return Cursor; } }

        //Notify the DataGridView that the contents of the cell have changed.
        protected virtual void NotifyDataGridViewOfValueChange()
        {
            // The cell is marked dirty without checking whether the selection changed, so the
            // current colour is pushed back on every leave.
            EditingControlValueChanged = true;
            if (EditingControlDataGridView != null)
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        //Notify the DataGridView that the contents of the cell have changed when the user leaves the editing control
        protected override void OnLeave(EventArgs eventargs)
        {
            base.OnLeave(eventargs);
            NotifyDataGridViewOfValueChange();
        }
    }
}
