/*
 * Adapts a grid text cell so that it is edited through the masked text box control and stores
 * values of the column's validating type. When editing starts, the cell copies the owning column's
 * settings onto the grid's shared editing control. It then sizes that control to the editing panel
 * and places it by the cell style's alignment. When editing ends, it parses the text back into the
 * value type. Text that fails to parse becomes a per-type default instead of an error. Both
 * ValueType and DefaultNewRowValue resolve the column's type name on each read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    internal class MaskedTextBoxCell : DataGridViewTextBoxCell
    {
        public MaskedTextBoxCell()
            : base()
        {
        }

        public override void InitializeEditingControl(int rowIndex, Object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // The grid builds its editing control from EditType, so the cast normally succeeds.
            // The settings are applied only when the owning column is a MaskedTextBoxColumn.
            MaskedTextBoxEditingControl ctl = this.DataGridView.EditingControl as MaskedTextBoxEditingControl;
            if (ctl != null && OwningColumn is MaskedTextBoxColumn)
            {
                MaskedTextBoxColumn col = OwningColumn as MaskedTextBoxColumn;
                ctl.Mask = col.Mask;
                ctl.Mask = col.Mask;
                // Type.GetType is called with throwOnError and ignoreCase both true. A misspelled
                // type name therefore throws here, as editing begins.
                ctl.ValidatingType = Type.GetType(col.ValidatingType, true, true);
                ctl.PromptChar = col.PromptChar;
                ctl.TextMaskFormat = col.TextMaskFormat;
                ctl.BorderStyle = BorderStyle.None;
                ctl.TextAlign = HorizontalAlignment.Left;
                ctl.Text = (initialFormattedValue is string)
                    ? (string)initialFormattedValue : String.Empty;
            }
        }
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // The control is made exactly as large as the panel bounds, so the alignment step
            // below only moves it. MiddleCenter leaves it in place, while TopLeft shifts it 3
            // right and 2 down.
            Rectangle newBounds = PositionEditingPanel(cellBounds, cellClip, cellStyle,
                singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            this.DataGridView.EditingControl.Size = new Size(newBounds.Width, newBounds.Height);

            // Position the editing control based on its preferred size

            Rectangle adjustedBounds = GetAdjustedEditingControlBounds(newBounds, cellStyle,
                this.DataGridView.EditingControl.Size);
            this.DataGridView.EditingControl.Location = adjustedBounds.Location;
        }
        /// <summary>
        /// Moves the bounds by the style's alignment; the size stays the same. Example: cell Y=10,
        /// Height=30, control height 20. Middle gives 10+(30-20)/2=15, Bottom gives 10+30-20-2=18,
        /// and Top gives 12. An alignment matching no case, such as NotSet, leaves the bounds
        /// unchanged.
        /// </summary>
        private static Rectangle GetAdjustedEditingControlBounds(Rectangle cellBounds,
            DataGridViewCellStyle cellStyle, Size size)
        {
            Rectangle retBounds =
                new Rectangle(cellBounds.Location, cellBounds.Size);

            // Adjust the vertical location of the editing control
            DataGridViewContentAlignment align = cellStyle.Alignment;
            switch (align)
            {
                case DataGridViewContentAlignment.TopLeft:
                case DataGridViewContentAlignment.TopCenter:
                case DataGridViewContentAlignment.TopRight:
                    retBounds.Y += 2;
                    break;
                case DataGridViewContentAlignment.BottomLeft:
                case DataGridViewContentAlignment.BottomCenter:
                case DataGridViewContentAlignment.BottomRight:
                    retBounds.Y = cellBounds.Y + cellBounds.Height - size.Height - 2;
                    break;
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.MiddleRight:
                    retBounds.Y = cellBounds.Y +
                        (cellBounds.Height - size.Height) / 2;
                    break;
            }

            // Adjust the horizontal location of the editing control
            switch (cellStyle.Alignment)
            {
                case DataGridViewContentAlignment.TopLeft:
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.BottomLeft:
                    retBounds.X += 3;
                    break;
                case DataGridViewContentAlignment.TopRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.BottomRight:
                    retBounds.X = cellBounds.Left + cellBounds.Width - size.Width - 2;
                    break;
                case DataGridViewContentAlignment.TopCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.BottomCenter:
                    retBounds.X = cellBounds.Left +
                        (cellBounds.Width - size.Width) / 2;
                    break;
            }
            return retBounds;
        }

        // Parse the text of the MaskTextBox; fall back to the default value on failure.
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // Any exception from the base conversion is swallowed. The cell then gets
            // DefaultNewRowValue instead of the grid raising a data error. For example, with an
            // int value type, text that does not convert yields 0.
            try
            {
                return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
            catch
            {
                return this.DefaultNewRowValue;
            }
        }
        // This property indicates the type of the editing control that is 
        // the editing mask text box.
        public override Type EditType
        {
            get { return typeof(MaskedTextBoxEditingControl); }
        }

        // This property indicates the value type in the underlying data column.
        public override Type ValueType
        {
            get
            {
                // Resolution order: the owning column's validating type if it is a
                // MaskedTextBoxColumn, string when there is no column, otherwise that column's own
                // ValueType.
                if (!(OwningColumn is MaskedTextBoxColumn))
                {
                    if (OwningColumn == null)
                    {
                        return typeof(string);
                    }

                    return this.OwningColumn.ValueType;
                }

                return Type.GetType((OwningColumn as MaskedTextBoxColumn).ValidatingType, true, true);
            }
        }

        // Default value for a new row, chosen by the value type.
        public override object DefaultNewRowValue
        {
            get
            {
                // Each comparison reads ValueType again, so the type name may be resolved up to
                // four times. Types not listed here get the base default.
                if (ValueType == typeof(TimeSpan))
                {
                    return TimeSpan.Zero;
                }
                else if (ValueType == typeof(DateTime))
                {
                    return DateTime.Now;
                }
                else if(ValueType == typeof(int))
                {
                    return 0;
                }
                else if (ValueType == typeof(string))
                {
                    return string.Empty;
                }
                else
                {
                    return base.DefaultNewRowValue;
                }
            }
        }
    }
}
