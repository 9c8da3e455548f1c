using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace VALVINOR.AutoScaling
{
    /// <summary>
    /// This class provides utility functions to dynamically scale fonts.
    /// </summary>
    public class ScalingUtils
    {
        /// <summary>
        /// Constructor (does nothing)
        /// </summary>
        public ScalingUtils()
        {
        }


        /// <summary>
        /// Given a Graphics device (representing the device upon which text will be displayed), a Font object, and a maximum pixel Height,
        /// this method will return an integer representing a Font size that will fit on the device.  If every size below the
        /// maximum Font size fits, the maximum Font size is returned.
        /// </summary>
        public static int getFontSizeForPixelHeight(Graphics pGraphics, Font pFont, int pMaxPixelHeight, int pMinFontSize, int pMaxFontSize)
        {
            var calculatedSize = 10;
            // Holds the last size that fit. If even pMinFontSize is too tall, the method still
            // returns pMinFontSize.
            int prevFontSize = pMinFontSize;

            // Scale UP until we can't fit in the text control
            for (calculatedSize = pMinFontSize; calculatedSize < pMaxFontSize; calculatedSize++)
            {
                // Same family and style as pFont; only the size changes per pass.
                var requestedFontSize = new Font(pFont.FontFamily, calculatedSize, pFont.Style);

                // Only Height is compared, so the sample text matters only through its line
                // height.
                var measured = pGraphics.MeasureString("ABCDXYZ", requestedFontSize).ToSize();
                requestedFontSize.Dispose();

                // PASS 2: Measure height for single line
                if (measured.Height > pMaxPixelHeight)
                {
                    // Backs off to the last size that fit: with min 8, if 8 to 13 fit and 14 is
                    // too tall, 13 is returned.
                    calculatedSize = prevFontSize;
                    break;
                }

                // Still current?
                prevFontSize = calculatedSize;
            }
            // If no size overflows, the loop ends at pMaxFontSize, which is returned without being
            // measured. If pMinFontSize >= pMaxFontSize, pMinFontSize is returned.
            return calculatedSize;
        }


        /// <summary>
        /// This function returns a scaled Font object....  Given a Graphics device (representing the device upon which text will be displayed), a Font object, and a maximum pixel Height,
        /// this method will return a Font of the same family and style at the size that will fit on the device.
        /// </summary>
        public static Font getFontSizeForPixelHeightAndReturnFont(Graphics pGraphics, Font pFont, int pMaxPixelHeight, int pMinFontSize, int pMaxFontSize)
        {
            var fontSize = getFontSizeForPixelHeight(pGraphics, pFont, pMaxPixelHeight, pMinFontSize, pMaxFontSize);

            // A new Font is built on each call, so the caller owns it.
            return new Font(pFont.FontFamily, fontSize, pFont.Style);
        }


        /// <summary>
        /// Returns the pixel width of a string given the specified Graphics device and Font.
        /// </summary>
        /// <param name="pGraphics">
        /// Graphics device to "measure" text.
        /// </param>
        /// <param name="pFont">
        /// Font to use when "measuring" text.
        /// </param>
        /// <param name="pString">
        /// String to measure using the given Graphics device and Font.
        /// </param>
        /// <returns>
        /// Number of pixels required to display the specified string on the given Graphics device at the specified Font.
        /// </returns>
        public static int getPixelWidthOfString(Graphics pGraphics, Font pFont, string pString)
        {
            // SizeF.ToSize truncates, so 12.7 px becomes 12.
            var measured = pGraphics.MeasureString(pString, pFont).ToSize();
            return measured.Width;
        }
    }
}
