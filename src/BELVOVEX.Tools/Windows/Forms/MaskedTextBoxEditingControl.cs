/*
 * Implements the masked text box that the grid hosts while one of these cells is edited. The grid
 * reads and writes the cell's text through EditingControlFormattedValue, and the cell then parses
 * that text into the value type. Every text change marks the control as changed and the grid's
 * current cell as dirty, so the grid knows to commit the edit. The cell style supplies font,
 * colours and horizontal alignment. Only navigation keys are claimed from the grid, so the cursor
 * can move inside the mask.
 */
using System;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    internal class MaskedTextBoxEditingControl : MaskedTextBox, IDataGridViewEditingControl
    {
        #region IDataGridViewEditingControl Members

        public MaskedTextBoxEditingControl()
        {
        }

        // Implements the IDataGridViewEditingControl.EditingControlFormattedValue 
        // property.
        public object EditingControlFormattedValue
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value.ToString();
                NotifyDataGridViewOfValueChanged();
            }
        }

        // Implements the IDataGridViewEditingControl.GetEditingControlFormattedValue 
        // method.
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        // Implements the IDataGridViewEditingControl.ApplyCellStyleToEditingControl
        // method.
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Alignment goes through translateAlignment, which throws for any alignment outside
            // the nine named positions.
            this.Font = dataGridViewCellStyle.Font;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.BackColor = dataGridViewCellStyle.BackColor;
            this.TextAlign = translateAlignment(dataGridViewCellStyle.Alignment);
        }

        // Implements the IDataGridViewEditingControl.EditingControlRowIndex 
        // property.
        public int EditingControlRowIndex { get; set; }

        // Implements the IDataGridViewEditingControl.EditingControlWantsInputKey
        // method.
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Let the MaskedTextBox edit usual keys.
            switch (key & Keys.KeyCode)
            {
                // Masking with KeyCode drops modifiers, so Shift+Left is kept as well. Arrows,
                // Home, End, PageDown (Next) and PageUp (Prior) stay in the box instead of moving
                // the grid to another cell. Every other key returns false, which leaves the grid
                // free to handle it, for example Tab or Enter.
                case Keys.Right:
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                case Keys.Next:
                case Keys.Prior:
                    return true;
                default:
                    return false;
            }
        }

        // Implements the IDataGridViewEditingControl.PrepareEditingControlForEdit
        // method.
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
            {
                // Select all the text.
                this.SelectAll();
            }
            else
            {
                // Do not select all the text. Place the cursor at the end 
                // of the text.
                this.SelectionStart = this.ToString().Length;
            }
        }

        // Implements the IDataGridViewEditingControl.RepositionEditingControlOnValueChange 
        // property.
        public bool RepositionEditingControlOnValueChange
        {
            // The grid does not reposition the control when its value changes, since the text
            // never changes the control's bounds.
            get
            {
                return false;
            }
        }

        // Implements the IDataGridViewEditingControl.EditingControlDataGridView
        // property.
        public DataGridView EditingControlDataGridView { get; set; }

        // Implements the IDataGridViewEditingControl.EditingControlValueChanged
        // property.
        public bool EditingControlValueChanged { get; set; }

        // Implements the IDataGridViewEditingControl.EditingPanelCursor
        // property.
        public Cursor EditingPanelCursor
        {
            get
            {
                return Cursors.IBeam;
            }
        }

        #endregion

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // Notify the DataGridView that the contents of the cell
            // have changed.
            EditingControlValueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// Each change, including text set from code, flags the value as changed and the cell as
        /// dirty. Without this the grid would not see the edit as needing a commit.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            NotifyDataGridViewOfValueChanged();
        }

        private void NotifyDataGridViewOfValueChanged()
        {
            // Notify the DataGridView that the contents of the cell
            // have changed.
            EditingControlValueChanged = true;
            // The grid reference may not be assigned yet when text changes, so the dirty notice is
            // skipped then. The changed flag is still set.
            if (EditingControlDataGridView != null)
            {
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Maps each vertical variant to its horizontal part. Any other value, such as NotSet,
        /// throws ArgumentException.
        /// </summary>
        private static HorizontalAlignment translateAlignment(DataGridViewContentAlignment align)
        {
            switch (align)
            {
                case DataGridViewContentAlignment.BottomLeft:
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.TopLeft:
                    return HorizontalAlignment.Left;
                case DataGridViewContentAlignment.BottomCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.TopCenter:
                    return HorizontalAlignment.Center;
                case DataGridViewContentAlignment.BottomRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.TopRight:
                    return HorizontalAlignment.Right;
            }
            throw new ArgumentException("Invalid Content Alignment");
        }
    }
}
