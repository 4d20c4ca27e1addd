/*
 * Provides a grid column whose cells are edited through a masked text box, and holds the mask
 * settings that every cell in the column shares. The column stores the mask, prompt character,
 * text format and validating type name, and does not push them anywhere itself. Each time a cell
 * starts editing, the cell reads these values from its owning column and copies them onto the
 * editing control, so a change takes effect at the next edit. The validating type name is also
 * what the cell reports as its value type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    [ToolboxBitmap(typeof(MaskedTextBox))]
    public class MaskedTextBoxColumn : DataGridViewColumn
    {
        private string mask = "";
        private char promptChar = '_';
        private MaskFormat textMaskFormat = MaskFormat.IncludePromptAndLiterals;
        private string validatingType = "System.String";

        public MaskedTextBoxColumn()
            : base(new MaskedTextBoxCell())
        {
        }

        /// <summary>
        /// CellTemplate
        /// </summary>
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            // A non-null template is accepted only when its type is assignable from
            // MaskedTextBoxCell; anything else throws. Null is passed through to the base setter
            // unchecked.
            set
            {
                // ensure that the cell used for the template is a MaskedTextBoxCell
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(MaskedTextBoxCell)))
                {
                    throw (new InvalidCastException("Must be a MaskedTextCell"));
                }
                base.CellTemplate = value;
            }
        }

        [Browsable(true), Category("Data"), DefaultValue("")]
        [Description("A string that specifies the mask for display.")]
        [Editor("System.Windows.Forms.Design.MaskPropertyEditor, System.Design",
            typeof(UITypeEditor))]
        public string Mask
        {
            get
            {
                return this.mask;
            }
            set
            {
                if (this.mask != value)
                {
                    this.mask = value;
                }
            }
        }
        [Browsable(true), Category("Data"), DefaultValue('_')]
        [Description("Character for prompting.")]
        public char PromptChar
        {
            get
            {
                return this.promptChar;
            }
            set
            {
                if (this.promptChar != value)
                {
                    this.promptChar = value;
                }
            }
        }
        [Browsable(true), Category("Data")]
        [DefaultValue(MaskFormat.IncludePromptAndLiterals)]
        [Description("Include character for prompting in value.")]
        public MaskFormat TextMaskFormat
        {
            get
            {
                return this.textMaskFormat;
            }
            set
            {
                if (this.textMaskFormat != value)
                {
                    this.textMaskFormat = value;
                }
            }
        }
        /// <summary>
        /// Holds a type name, not a Type, and is resolved with Type.GetType ignoring case and
        /// throwing on failure. A name that cannot be resolved only fails later, when the cell
        /// reads its value type or starts editing.
        /// </summary>
        [Browsable(true), Category("Data"), DefaultValue("System.String")]
        [Description("The type of the objects that will be validated against the mask.")]
        public string ValidatingType
        {
            get
            {
                return this.validatingType;
            }
            set
            {
                if (value != this.validatingType)
                {
                    this.validatingType = value;
                }
            }
        }
        /// <summary>
        /// The base clone carries only the base column's settings. These four fields must be copied
        /// by hand, or a cloned column would fall back to the field defaults: an empty mask, '_'
        /// and System.String.
        /// </summary>
        public override object Clone()
        {
            MaskedTextBoxColumn col = (MaskedTextBoxColumn)base.Clone();
            col.Mask = this.mask;
            col.PromptChar = this.promptChar;
            col.TextMaskFormat = this.TextMaskFormat;
            col.ValidatingType = this.validatingType;
            return col;
        }
    }
}
