/*
 * Stand-alone combo box that draws each entry as two columns split by a line at DividerOffset. The
 * DisplayMember value goes on the left and the DisplayMember2 value on the right. Values come from
 * a DataRowView's row by column name, or from the item's public property by reflection. The
 * divider colour comes from DividerColor rather than from a grid.
 */
using System.ComponentModel;
using System.Drawing;
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Data;

namespace BELVOVEX.Tools.Windows.Forms
{
    public class DoubleComboBox : ComboBox
    {
        //first class variable declarations
        private string displayMember2 = "";

        [Browsable(true), Category("Data"), DefaultValue(50)]
        [Description("A value that specifies the distance of the divider between the second column and the left border.")]
        public int DividerOffset { get; set; } = 50;

        [Browsable(true), DefaultValue("Color.Black")]
        [Description("Color of the divider line")]
        public Color DividerColor { get; set; } = Color.Black;

        public DoubleComboBox()
        {
            // Owner-fixed drawing is needed for OnDrawItem to paint the two columns; all items
            // share one height.
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        [Browsable(true), Category("Data"), DefaultValue("")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        [Description("A string that specifies the second property or column for display.")]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
        public string DisplayMember2
        {
            get { return displayMember2; }
            set
            {
                // The name is looked up case-insensitively among the properties of the data
                // source's items (a table's columns). With no data source or a BindingSource the
                // name is stored as given. Otherwise a matching property stores its exact name, so
                // "code" becomes "Code"; no match leaves the previous value.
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
            // The fill is the selection colour when focused, BackColor when not, and the system
            // control colour when the box is disabled.
            if (enabled)
            {
                if (focus) g.FillRectangle(new SolidBrush(SystemColors.Highlight), rect);
                else g.FillRectangle(new SolidBrush(BackColor), rect);
            }
            else
                g.FillRectangle(new SolidBrush(SystemColors.Control), rect);

            // The text area is narrowed by 1 px on each side and clipped, so text stops short of
            // the divider; it is centred vertically.
            rect = new Rectangle(rect.X + 1, rect.Y, rect.Width - 2, rect.Height);
            if (!string.IsNullOrEmpty(s))
            {
                Brush textBrush = focus ? new SolidBrush(SystemColors.HighlightText) : new SolidBrush(ForeColor);
                StringFormat format = new StringFormat();
                format.LineAlignment = StringAlignment.Center;

                g.Clip = new Region(rect);
                g.DrawString(s, f, textBrush, rect, format);
                g.ResetClip();
            }
            else
                g.DrawString("", f, new SolidBrush(ForeColor), rect);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Bounds at x 10, 180 wide, with offset 60 give a first column over x 10 to 69 and a
            // second starting at x 71, 119 wide. The divider fills x 70.
            Rectangle r1 = new Rectangle(e.Bounds.X, e.Bounds.Y, DividerOffset, e.Bounds.Height);
            Rectangle r2 = new Rectangle(e.Bounds.X + DividerOffset + 1, e.Bounds.Y, e.Bounds.Width - DividerOffset - 1, e.Bounds.Height);
            if (e.Index > -1)
            {
                object item = Items[e.Index];
                string s1 = "", s2 = "";
                Type itemType = item.GetType();
                // Exact DataRowView items are read by column name; other items are read by
                // reflection, where a missing property or a null value leaves that column blank, as
                // does an empty member name.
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
                // Focus applies to both halves, so the row highlights as one.
                bool focus = (e.State & DrawItemState.Focus) == DrawItemState.Focus;
                drawString(e.Graphics, s1, e.Font, Enabled, focus, r1);
                drawString(e.Graphics, s2, e.Font, Enabled, focus, r2);
            }
            else
                e.Graphics.DrawString("", e.Font, new SolidBrush(ForeColor), r1);

            //draw the divider line
            Pen p = new Pen(DividerColor);
            // The divider is drawn even when there is no item to show.
            e.Graphics.DrawLine(p, e.Bounds.X + DividerOffset, e.Bounds.Y, e.Bounds.X + DividerOffset, e.Bounds.Y + e.Bounds.Height);
        }
    }
}
