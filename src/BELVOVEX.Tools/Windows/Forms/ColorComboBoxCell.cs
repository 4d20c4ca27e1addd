/*
 * Grid cell that stores a Color, paints its own swatch and colour name, and uses
 * ColorComboBoxEditingControl as its editor. When editing starts, InitializeEditingControl hands
 * the cell's colour to the shared editor, which selects the matching list entry. Typed text passes
 * through ParseFormattedValue before it becomes the Color value type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace BELVOVEX.Tools.Windows.Forms
{
    internal class ColorComboBoxCell : DataGridViewTextBoxCell
    {
        private ColorComboBoxEditingControl colorComboBox;

        public ColorComboBoxCell()
        {
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // The grid creates one editor of EditType and reuses it. This cell takes it from
            // DataGridView.EditingControl after the base class has initialised it.
            ColorComboBoxEditingControl ctl = DataGridView.EditingControl as ColorComboBoxEditingControl;
            colorComboBox = ctl;

            // Only a value whose runtime type is exactly Color is passed on; otherwise the editor
            // keeps its previous selection.
            if (Value != null && Value.GetType() == typeof(Color))
                ctl.Color = (Color)Value;
        }

        public override Type EditType
        {
            get { return typeof(ColorComboBoxEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(Color); }
        }

        public override object DefaultNewRowValue
        {
            // New rows start white rather than empty.
            get { return Color.White; }
        }

        protected override void Paint(Graphics graphics,
                                  Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                  DataGridViewElementStates elementState, object value,
                                  object formattedValue, string errorText,
                                  DataGridViewCellStyle cellStyle,
                                  DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                  DataGridViewPaintParts paintParts)
        {
            // Clearing formattedValue stops the base text box cell from drawing the value text
            // over the swatch. The base still paints background, border and selection.
            formattedValue = null;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value,
                       formattedValue, errorText, cellStyle,
                       advancedBorderStyle, paintParts);

            Rectangle colorBoxRect = new Rectangle();
            RectangleF textBoxRect = new RectangleF();

            GetDisplayLayout(cellBounds, ref colorBoxRect, ref textBoxRect);

            // Swatch and name are drawn only when the background part is requested. A value that
            // is not a Color gets a swatch in the cell's back colour and no name.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                SolidBrush cellBackground;
                if (value != null && value.GetType() == typeof(Color))
                    cellBackground = new SolidBrush((Color)value);
                else
                    cellBackground = new SolidBrush(cellStyle.BackColor);

                graphics.FillRectangle(cellBackground, colorBoxRect);
                graphics.DrawRectangle(Pens.Black, colorBoxRect);
                if (value is Color cellColor)
                    graphics.DrawString(cellColor.Name, cellStyle.Font, Brushes.Black, textBoxRect);
            }
        }

        //need to override this to be able to parse the text name or RGB number back to a color
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // When the text prefixed with 0x parses as a hexadecimal int, the prefixed text goes
            // to the base parser. Any other text is passed on unchanged.
            if (int.TryParse("0x" + formattedValue, NumberStyles.HexNumber, null, out int x))
                return base.ParseFormattedValue("0x" + formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);

            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        /// <summary>
        /// A cell at (10, 20) sized 100 x 22 gives a swatch at (12, 21) sized 25 x 18. The text
        /// area then runs from x 42 to 108 and y 23 to 39, 5 px after the swatch and 2 px short of
        /// the right edge.
        /// </summary>
        protected virtual void GetDisplayLayout(Rectangle CellRect, ref Rectangle colorBoxRect, ref RectangleF textBoxRect)
        {
            colorBoxRect.X = CellRect.X + 2;
            colorBoxRect.Y = CellRect.Y + 1;
            colorBoxRect.Size = new Size(25, CellRect.Height - 4);
            textBoxRect = RectangleF.FromLTRB(colorBoxRect.X + colorBoxRect.Width + 5,
                colorBoxRect.Y + 2,
                CellRect.X + CellRect.Width - 2,
                colorBoxRect.Y + colorBoxRect.Height);
        }
    }
}
