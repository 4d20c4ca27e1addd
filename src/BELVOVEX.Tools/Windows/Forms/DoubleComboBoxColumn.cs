/*
 * Combo column whose cells are DoubleComboBoxCell. It holds the second display member and the
 * divider offset that each cell copies to the editor when editing starts.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.ComponentModel;

namespace BELVOVEX.Tools.Windows.Forms
{
    [ToolboxBitmap("DoubleComboBox.png")]
    public class DoubleComboBoxColumn : DataGridViewComboBoxColumn
    {
        //first class variable declarations
        private int dividerOffset = 50;

        [Browsable(true), Category("Data"), DefaultValue("")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        [Description("A string that specifies the second property or column for display.")]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
        public string DisplayMember2 { get; set; } = string.Empty;

        //constructor
        public DoubleComboBoxColumn()
        {
            // Assigned through the overridden CellTemplate setter, so the type check there
            // applies.
            CellTemplate = new DoubleComboBoxCell();
        }

        [Browsable(true), Category("Data"), DefaultValue(50)]
        [Description("A value that specifies the distance of the divider between the second column and the left border.")]
        public int DividerOffset
        {
            get => dividerOffset;
            set
            {
                // Negative offsets are clamped, so -10 becomes 0 and the divider sits at the left
                // edge.
                if (value < 0)
                    value = 0;

                dividerOffset = value;
            }
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Null passes. Otherwise the value's runtime type must accept a
                // DoubleComboBoxCell, or InvalidCastException is thrown.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DoubleComboBoxCell)))
                    throw new InvalidCastException("Cell must be a DoubleComboBoxCell");

                base.CellTemplate = value;
            }
        }

        public override object Clone()
        {
            DoubleComboBoxColumn col = (DoubleComboBoxColumn)base.Clone();
            // These two properties are declared here, so they are copied onto the clone
            // explicitly; the base clone does not copy them.
            col.DisplayMember2 = DisplayMember2;
            col.DividerOffset = dividerOffset;
            return col;
        }
    }
}
