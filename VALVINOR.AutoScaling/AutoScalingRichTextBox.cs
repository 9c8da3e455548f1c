#region REFERENCES

using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace VALVINOR.AutoScaling
{
    /// <summary>
    /// The AutoScalingRichTextBox is used to dynamically
    /// scale text to fit within a rich text box.
    /// It can scale both single-line and multi-lines.
    /// It can also set and persist the alignment of
    /// the text, so that it's preserved through text changes.
    /// In addition, a maximum font size can be specified.
    /// </summary>
    public class AutoScalingRichTextBox : RichTextBox
    {
        #region PROPERTIES

        /// <summary>
        /// Add a new property to our rich text box object
        /// to hold the alignment of the text.  Used when
        /// the text is selected and changed so that the
        /// alignment gets persisted for subsequent text.
        /// This is required because when we select
        /// all the text and modify the alignment prior
        /// to adding text it ALSO applies to a text cursor!
        /// </summary>
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("Sets the horizontal text alignment to either Left, Center, or Right.")]
        [System.ComponentModel.DefaultValue(typeof(HorizontalAlignment), "HorizontalAlignment.Left")]
        public HorizontalAlignment HorizontalAlignment
        {
            // Only stored here; Scale_ToPointSize copies it into SelectionAlignment on every
            // rescale, so a new value shows once ScaleFontToFit runs again.
            get { return _horizontalAlignment; } set { _horizontalAlignment = value; }
        }
        private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Left;

        /// <summary>
        /// Optional property which can be used to
        /// specify a maximum font size to use.
        /// Useful in situations where when only a
        /// single character is in-use in a render that
        /// would prevent a particular character/symbol
        /// from being too large - although ostensibly
        /// it would still fit...
        /// </summary>
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("Optional setting which can be used to set a maximum font size that should be used when ScaleFontToFit is invoked.")]
        [System.ComponentModel.DefaultValue(typeof(int), "200")]
        public int MaxFontSize
        {
            // ScaleFontToFit grows the font only while the step is below this value, so at or
            // below MinFontSize the scale-up loop runs zero times.
            get { return maxFontSize; }
            set { maxFontSize = value; }
        }
        private int maxFontSize = 200;


        /// <summary>
        /// Optional property which can be used to
        /// specify a minimum font size to use.
        /// </summary>
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("Optional settings which can be used to force a minimum font size that should be used when ScaleFontToFit is invoked.")]
        [System.ComponentModel.DefaultValue(typeof(int), "1")]
        public int MinFontSize
        {
            // This is the first size applied and the floor of the scale-down loop, which stops
            // once the step reaches it.
            get { return minFontSize; }
            set { minFontSize = value; }
        }
        private int minFontSize = 1;
        #endregion

        #region CONSTRUCTION

        /// <summary>
        /// Create a scalable rich text box.
        /// </summary>
        /// <remarks>
        /// This text box automatically sets the cursor
        /// when it's entered or gets focus so that no
        /// text is selected - making it appear cleaner.
        /// </remarks>
        public AutoScalingRichTextBox()
        {
            // Enter and GotFocus both collapse the selection to position 0, so focusing the box
            // never leaves the text highlighted.
            Enter += delegate(object s, EventArgs e) { Select(0, 0); };
            GotFocus += delegate(object s, EventArgs e) { Select(0, 0); };
        }
        #endregion

        #region SCALING

        /// <summary>
        /// This method scales the text to fit the rich
        /// text box by first determining whether the
        /// rich text box and it's text is single-line
        /// or multi-line, and then determines appropriate
        /// sizing.  It assumes the box should remain a
        /// fixed size (which it should given it's usage!)
        /// </summary>
        public void ScaleFontToFit()
        {
            int step = 10;		// Just a guess, expecting a minimal overhead

            // Scale-up stride: coarse jumps of this many points, then the scale-down loop walks
            // back one point at a time.
            int multiplier = 5;
            // A range narrower than the stride steps by 1; with Min 10 and Max 12 the loop applies
            // 10 and 11, then stops.
            if ((MaxFontSize - MinFontSize) < multiplier)
                multiplier = 1; // Improved accuracy for small fonts

            // We don't want to see the changes being made
            SuspendLayout();

            // Set the initial font size and starting point
            Scale_ToPointSize(MinFontSize);
            // The first pass of the scale-up loop tests MinFontSize itself, then steps by the
            // stride: 1, 6, 11, ... for the defaults.
            step = MinFontSize;

            // Scale UP until we can't fit in the text control
            while (step < MaxFontSize)
            {
                // Using the current scaled value, determine if it works
                Scale_ToPointSize(step);
                // The loop breaks with the failing size still applied and step unchanged, so the
                // scale-down loop starts at that size.
                if (DoesScaledFontFit() == false)
                    break;

                // Jump ahead
                step += multiplier;
            }

            // Scale DOWN until we can fit in the text control
            while ((step > MinFontSize) && (DoesScaledFontFit() == false))
            {
                // Using the current scaled value, determine if it works
                Scale_ToPointSize(step);

                // Incrimental adjustments are cool
                step -= 1;
            }

            // Pairs with the SuspendLayout above; the scale-down loop tests the applied font
            // before applying the current step, so the last size applied is the first that fits.
            // If 26 fails and 23 fits, it applies 26, 25, 24, then 23 and stops.
            ResumeLayout();
        }


        /// <summary>
        /// A quick method to determine whether the
        /// text control shows a vertical scroll bar,
        /// meaning the current scaled font does not fit.
        /// </summary>
        /// <returns>
        /// True if a scroll bar is shown, false otherwise.
        /// </returns>
        private bool IsScrollBarShown()
        {
            // Size includes borders and any scroll bar, while ClientRectangle excludes them.
            Rectangle rect = ClientRectangle;
            // True when the difference is at least a scroll bar width, which DoesScaledFontFit
            // treats as not fitting. For example, 4 px of borders against a 17 px scroll bar gives
            // false.
            return ((Size.Width - rect.Width) >= SystemInformation.VerticalScrollBarWidth);
        }


        /// <summary>
        /// A method which uses math/size calculations
        /// to determine whether the string will fit
        /// inside the bounds.
        /// </summary>
        /// <returns>
        /// True if it fits, false otherwise.
        /// </returns>
        private bool DoesScaledFontFit()
        {
            // PASS 1: Check if it fits in the text control!
            if (IsScrollBarShown())
                return false;

            // If this isn't a multi-line, check that also
            if (Multiline == false)
            {
                // Measure the size of the text itself
                Size measured;
                using (Graphics graphics = CreateGraphics())
                {
                    measured = graphics.MeasureString(Text, SelectionFont)
                                       .ToSize();
                }

                // PASS 2: Measure width for single line
                if (measured.Width > Width)
                    return false;

                // PASS 3: Measure height for single line
                if (measured.Height > Height)
                    return false;

                // PASS 3: Does it have multiple breaks?
                if (Lines.Length > 1)
                    return false;
            }
            // It fits!
            return true;
        }


        /// <summary>
        /// Converts an integer to a float,
        /// and scales to the font emSize.
        /// </summary>
        /// <param name="value">
        /// Font size value.
        /// </param>
        private void Scale_ToPointSize(int value)
        {
            // Lets callers pass the integer step; the float overload does the work.
            Scale_ToPointSize((float)value);
        }


        /// <summary>
        /// Scales the entire contents of the
        /// text control by using the SelectAll
        /// method.
        /// </summary>
        /// <param name="value">
        /// The desired font size.
        /// </param>
        private void Scale_ToPointSize(float value)
        {
            // Store our scaled font size
            _scaledEmSize = value;

            // Highlight the entire contents
            SelectAll();

            // Create a new font
            SelectionFont =
                new Font(Font.FontFamily,
                         value,
                         Font.Style);

            // Switch back to the property in-case it changes
            SelectionAlignment = HorizontalAlignment;

            // Unselect to make it appear cleaner
            Select(0, 0);
        }
        #endregion

        #region ACCESSORS
        /// <summary>
        /// A private accessor to fetch the
        /// scaled emSize of the font.
        /// </summary>
        private float _scaledEmSize;
        /// <summary>
        /// Returns the size last passed to Scale_ToPointSize, not a value read back from the
        /// control's font.
        /// </summary>
        private float Scaled_EmSize()
        {
            return _scaledEmSize;
        }


        /// <summary>
        /// Provide an external method which
        /// returns the scaled font rendering
        /// to be used in graphics rendering API's.
        /// </summary>
        /// <returns>
        /// Scaled font rendering.
        /// </returns>
        public Font GetScaledFont()
        {
            // After scaling, the selection is empty at position 0, so this is the font at the
            // caret that the last Scale_ToPointSize applied.
            return SelectionFont;
        }
        #endregion
    }
}
