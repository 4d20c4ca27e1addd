/*
 * Grid column whose cells are ColorComboBoxCell, so every row, the new row included, edits its
 * colour through the colour drop-down.
 */
using System.Windows.Forms;
using System;
using System.Drawing;

namespace BELVOVEX.Tools.Windows.Forms
{
    [ToolboxBitmap("ColorComboBox.png")]
    public class ColorComboBoxColumn : DataGridViewColumn
    {
        // Constructor
        public ColorComboBoxColumn() : base(new ColorComboBoxCell())
        {
        }

        //If another cell is to be used (or a null, which is not supported by the cell template), you need to check that it is of a compatible cell type before assigning it (hence the use of IsAssignableFrom)
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Null passes. Otherwise the value's runtime type must be one a ColorComboBoxCell
                // can be assigned to, or InvalidCastException is thrown.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(ColorComboBoxCell)))
                    throw new InvalidCastException("Must be a ColorComboBoxCell");

                base.CellTemplate = value;
            }
        }

        //This is to ensure that the AllowUserToAdd is correctly supported - New records are created as a clone of the cell template, so it’s important that this is correctly carried through to all new cells.
        public override object Clone()
        {
            ColorComboBoxColumn column = (ColorComboBoxColumn)base.Clone();
            return column;
        }
    }
}
