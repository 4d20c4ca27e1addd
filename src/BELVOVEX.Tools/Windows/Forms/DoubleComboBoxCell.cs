/*
 * Grid combo cell that swaps in DoubleComboBoxEditingControl. When editing starts, it copies the
 * owning DoubleComboBoxColumn's second display member and divider position onto that shared
 * editor.
 */
using System.Windows.Forms;
using System;

namespace BELVOVEX.Tools.Windows.Forms
{
    internal class DoubleComboBoxCell : DataGridViewComboBoxCell
    {
        public DoubleComboBoxCell()
        {
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            if (OwningColumn is DoubleComboBoxColumn)
            {
                if (DataGridView.EditingControl is DoubleComboBoxEditingControl ctl && OwningColumn is DoubleComboBoxColumn col)
                {
                    // The DisplayMember2 setter reads the editor's DataSource, so this copy comes
                    // after base initialisation.
                    ctl.DisplayMember2 = col.DisplayMember2;
                    ctl.DividerOffset = col.DividerOffset;
                }
            }
        }

        public override Type EditType
        {
            get { return typeof(DoubleComboBoxEditingControl); }
        }

        public override Type ValueType
        {
            get
            {
                // ValueType and the new-row default are unchanged from the base combo cell.
                return base.ValueType;
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                return base.DefaultNewRowValue;
            }
        }
    }
}
