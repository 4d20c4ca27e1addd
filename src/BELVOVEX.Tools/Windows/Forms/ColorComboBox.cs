/*
 * Drop-down list of every named, non-system colour, each drawn as a swatch followed by the colour
 * name. The list is filled once in the constructor. Picking an entry stores the colour through
 * OnSelectedIndexChanged, and assigning Color selects the matching entry, which raises that same
 * handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    [ToolboxBitmap("ColorComboBox.png")]
    public class ColorComboBox : ComboBox
    {
        /// <summary>
        /// margin is the pixel gap around each swatch. boxWidth divides the item width to size the
        /// swatch, so 3 gives it a third of the row.
        /// </summary>
        protected int margin;
        protected int boxWidth;
        private Color selectedColor;

        /// <summary>
        /// class constructor
        /// </summary>

        public ColorComboBox()
        {
            // Owner drawing is needed for OnDrawItem to run. DropDownList blocks free text, so
            // only listed colours can be chosen.
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;

            Width = 240;
            DropDownWidth = 240;
            margin = 2;
            boxWidth = 3;

            //initialize the combo box
            BeginUpdate();

            InitCombo();

            EndUpdate();
        }

        // Set the selected element of Combobox to the color stored in the Color property
        public Color Color
        {
            get { return selectedColor; }

            set
            {
                // Items are compared with Color equality, which also compares name and
                // known-colour state. A colour built from ARGB components therefore does not match
                // the named entry with the same components. When nothing matches, the selection
                // stays as it was.
                foreach (Color itemColor in Items)
                {
                    //If the current color matches one of the combobox element's colors, set that as the selected element
                    if (itemColor == value)
                    {
                        this.SelectedIndex = Items.IndexOf(itemColor);
                    }
                }
            }
        }

        // initialize the combo box
        private void InitCombo()
        {
            //Get a list of all the constant values of the KnownColor enumeration
            Array colors = Enum.GetValues(typeof(KnownColor));

            //foreach value get the color and set the combobox item to the color if it is not a system color
            foreach (KnownColor knownColor in colors)
            {
                Color color = Color.FromKnownColor(knownColor);
                // System colours, the theme colours of the KnownColor enumeration, are skipped, so
                // only fixed named colours appear.
                if (!color.IsSystemColor)
                    Items.Add(color);
            }
        }

        // OnSelectedIndexChanged event handler
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            //Set the color property to the element that is selected from the dropdown
            selectedColor = (Color)Items[SelectedIndex];
        }

        //Override the OnDrawItem method, draw the combobox with owner drawn design
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);

            // The edit area of the closed box is not given the selection background.
            if ((e.State & DrawItemState.ComboBoxEdit) != DrawItemState.ComboBoxEdit)
            {
                // Draw the background for the item being paint.
                e.DrawBackground();
            }

            // Get the Graphics object.
            Graphics formGraphics = e.Graphics;

            //ensure valid item selection
            if (e.Index == -1)
                return;

            //get the color from the combo box
            Color color = (Color)Items[e.Index];

            //draw the box with the appropriate color
            formGraphics.FillRectangle(new SolidBrush(color), (e.Bounds.X + margin),
                    (e.Bounds.Y + margin), (e.Bounds.Width / boxWidth) - (2 * margin), (e.Bounds.Height) - (2 * margin));
            // With a row 240 wide and 18 high, margin 2 and boxWidth 3, the swatch starts 2 px in
            // and is 240/3 - 4 = 76 wide and 14 high. It is filled, then outlined in black with
            // the same rectangle, and the name starts at x 240/3 + 10 = 90.
            formGraphics.DrawRectangle(Pens.Black, (e.Bounds.X + margin),
                   (e.Bounds.Y + margin), (e.Bounds.Width / boxWidth) - (2 * margin), (e.Bounds.Height) - (2 * margin));

            //write the color name
            formGraphics.DrawString(color.Name, e.Font, new SolidBrush(this.ForeColor), e.Bounds.Width / boxWidth + 5 * margin, e.Bounds.Y);
        }
    }
}
