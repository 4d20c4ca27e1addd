// Plain stand-in for FastReport's environment settings (FastReport is not served): the preview settings are kept,
// there is no preview window to apply them to.
using System;
using System.Drawing;
using FastReport.Utils;

namespace FastReport
{
    [Flags]
    public enum PreviewButtons
    {
        Print = 1,
        Save = 2,
        Find = 4,
        Zoom = 8,
        Outline = 16,
        PageSetup = 32,
        Navigator = 64
    }

    public class PreviewSettings
    {
        public PreviewButtons Buttons { get; set; }

        public Icon Icon { get; set; }

        public string Text { get; set; }

        public bool ShowInTaskbar { get; set; }
    }

    public class EnvironmentSettings
    {
        public PreviewSettings PreviewSettings { get; } = new PreviewSettings();

        public UIStyle UIStyle { get; set; }
    }
}
