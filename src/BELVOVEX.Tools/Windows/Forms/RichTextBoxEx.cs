/*
 * Extends the rich text box with an RtfChanged event, raised on every text change and on each
 * assignment to Rtf, so that data binding can follow the Rtf property.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace BELVOVEX.Tools.Windows.Forms
{
    public class RichTextBoxEx : RichTextBox
    {
        public event EventHandler RtfChanged;

        public RichTextBoxEx() : base()
        {
            TextChanged += new EventHandler(RichTextBoxEx_TextChanged);
        }

        private void RichTextBoxEx_TextChanged(object sender, EventArgs e)
        {
            RtfChanged?.Invoke(this, EventArgs.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Bindable(true)]
        public new string Rtf
        {
            get
            {
                return base.Rtf;
            }
            set
            {
                if (value != base.Rtf)
                {
                    // Null and values not starting with "{\rtf" in any letter case are taken as plain
                    // text. An unchanged value is ignored and raises no event.
                    if (value == null || !value.ToLower().StartsWith("{\\rtf"))
                    {
                        Text = value;
                    }
                    else
                    {
                        base.Rtf = value;
                    }

                    RtfChanged?.Invoke(this, EventArgs.Empty);
                    Refresh();
                }
            }
        }
    }
}
