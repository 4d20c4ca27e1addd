/*
 * Grid combo editor that draws each list entry as two columns split by a vertical line at
 * DividerOffset. The left column shows the DisplayMember value and the right one the
 * DisplayMember2 value. Each is read from a DataRowView's row by column name, or by reflection
 * from the item's public property. DoubleComboBoxCell sets DisplayMember2 and DividerOffset from
 * its column each time editing starts.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    //this is the control that will be hosted while the dropdown is active
    internal class DoubleComboBoxEditingControl : DataGridViewComboBoxEditingControl
    {
        //first class variable declarations
        private string displayMember2 = "";

        /// <summary>
        /// Pixel distance from the item's left edge to the divider; the first column is exactly
        /// this wide.
        /// </summary>
        public int DividerOffset { get; set; } = 50;

        //constructor
        public DoubleComboBoxEditingControl()
        {
            // Owner drawing makes the list call OnDrawItem for every entry.
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public string DisplayMember2
        {
            get { return displayMember2; }
            set
            {
                // The name is matched case-insensitively against the properties of the data
                // source's items (a table's columns). With no data source or a BindingSource the
                // name is stored as given. Otherwise a match is stored with the property's own
                // casing, so "name" becomes "Name" when the items have a Name property. With no
                // match the previous value stays.
                Type dataSourceType = DataSource?.GetType();
                PropertyDescriptorCollection props = ListBindingHelper.GetListItemProperties(DataSource);
                PropertyDescriptor findMatch = props.Find(value, true);

                if (dataSourceType == null || dataSourceType == typeof(BindingSource))
                    displayMember2 = value;
                else
                if (findMatch != null)
                    displayMember2 = findMatch.Name;
            }
        }

        private void drawString(Graphics g, string s, Font f, bool enabled, bool focus, Rectangle rect)
        {
            // The background is the highlight colour when focused, the control's back colour
            // otherwise, and the system control colour when disabled.
            if (enabled)
            {
                if (focus) g.FillRectangle(new SolidBrush(SystemColors.Highlight), rect);
                else g.FillRectangle(new SolidBrush(BackColor), rect);
            }
            else g.FillRectangle(new SolidBrush(SystemColors.Control), rect);
            Brush textBrush;

            // Text is inset 1 px on each side, clipped to the rectangle and centred vertically.
            // Long text is cut off at the divider instead of running into the other column.
            rect = new Rectangle(rect.X + 1, rect.Y, rect.Width - 2, rect.Height);
            if (!string.IsNullOrEmpty(s))
            {
                if (focus) textBrush = new SolidBrush(SystemColors.HighlightText);
                else textBrush = new SolidBrush(this.ForeColor);
                StringFormat format = new StringFormat();
                format.LineAlignment = StringAlignment.Center;

                g.Clip = new Region(rect);
                g.DrawString(s, f, textBrush, rect, format);
                g.ResetClip();
            }
            else
                g.DrawString("", f, new SolidBrush(this.ForeColor), rect);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Bounds at x 0, 200 wide, with offset 50 give a first column over x 0 to 49 and a
            // second from x 51, 149 wide. The divider is drawn at x 50, the pixel between them.
            Rectangle r1 = new Rectangle(e.Bounds.X, e.Bounds.Y, DividerOffset, e.Bounds.Height);
            Rectangle r2 = new Rectangle(e.Bounds.X + DividerOffset + 1, e.Bounds.Y, e.Bounds.Width - DividerOffset - 1, e.Bounds.Height);
            if (e.Index > -1)
            {
                object item = Items[e.Index];
                string s1 = "", s2 = "";
                Type itemType = item.GetType();
                // Only an exact DataRowView is read by column name. Any other item is read through
                // its public property of that name, and a missing property or a null value leaves
                // the text empty, as does an empty member name.
                if (itemType == typeof(DataRowView))
                {
                    DataRow row = (item as DataRowView).Row;
                    if (!string.IsNullOrEmpty(DisplayMember)) s1 = row[DisplayMember].ToString();
                    if (!string.IsNullOrEmpty(DisplayMember2)) s2 = row[DisplayMember2].ToString();
                }
                else
                {
                    if (DisplayMember != null)
                    {
                        PropertyInfo prop = itemType.GetProperty(DisplayMember);
                        if (prop != null) s1 = prop.GetValue(item, null)?.ToString();
                    }
                    if (DisplayMember2 != null)
                    {
                        PropertyInfo prop = itemType.GetProperty(DisplayMember2);
                        if (prop != null) s2 = prop.GetValue(item, null)?.ToString();
                    }
                }
                // Both columns use the same focus state, so the whole row highlights together.
                bool focus = (e.State & DrawItemState.Focus) == DrawItemState.Focus;
                drawString(e.Graphics, s1, e.Font, Enabled, focus, r1);
                drawString(e.Graphics, s2, e.Font, Enabled, focus, r2);
            }
            else
                e.Graphics.DrawString("", e.Font, new SolidBrush(this.ForeColor), r1);
            //draw the divider line
            Pen p = new Pen(EditingControlDataGridView.GridColor);
            // The divider uses the hosting grid's GridColor to match the cell lines. It is drawn
            // for every item, index -1 included.
            e.Graphics.DrawLine(p, e.Bounds.X + DividerOffset, e.Bounds.Y, e.Bounds.X + DividerOffset, e.Bounds.Y + e.Bounds.Height);
        }
        private DoubleComboBoxColumn currentColumn { get { return EditingControlDataGridView.Columns[EditingControlDataGridView.CurrentCell.ColumnIndex] as DoubleComboBoxColumn; } }
    }
}
