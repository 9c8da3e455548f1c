/*
 * Tests that the auto-scaling text boxes choose a smaller font for longer text in the same width,
 * and that ScalingUtils finds the largest font size whose measured height fits a pixel limit. Each
 * helper puts a box in a throwaway form, shows it, scales it, checks the size stays in range and
 * returns it for comparison.
 */
using System.Drawing;
using System.Windows.Forms;
using VALVINOR.AutoScaling;
using Xunit;

public class AutoScalingTests
{
    private static float ScaleRichTextBox(string text)
    {
        using (Form form = new Form())
        {
            AutoScalingRichTextBox box = new AutoScalingRichTextBox { Multiline = false, Size = new Size(200, 40), MinFontSize = 4, MaxFontSize = 40, HorizontalAlignment = HorizontalAlignment.Center, Text = text };
            form.Controls.Add(box);
            // Scaling runs only after the form is shown, so it works on a box that has been
            // created and sized on screen.
            form.Show();
            box.ScaleFontToFit();
            float size = box.GetScaledFont().Size;
            // The result must stay between MinFontSize and MaxFontSize (4 to 40), and rescaling
            // must keep the centred alignment set at construction.
            Assert.InRange(size, box.MinFontSize, box.MaxFontSize);
            Assert.Equal(HorizontalAlignment.Center, box.SelectionAlignment);
            return size;
        }
    }

    private static float ScaleTextBox(string text)
    {
        using (Form form = new Form())
        {
            AutoScalingTextBox box = new AutoScalingTextBox { Multiline = false, Width = 200, Text = text };
            form.Controls.Add(box);
            form.Show();
            box.ScaleFontToFit();
            // This box sets no size limits, so 4 to 200 is only the test's own sanity range.
            Assert.InRange(box.Font.Size, 4, 200);
            return box.Font.Size;
        }
    }

    [Fact]
    public void RichTextBox_LongerTextGetsSmallerFont()
    {
        // Both boxes are 200 pixels wide, so the 32-character line must end up with a strictly
        // smaller font than "Sent".
        Assert.True(ScaleRichTextBox("A much longer line of alert text") < ScaleRichTextBox("Sent"));
    }

    [Fact]
    public void TextBox_LongerTextGetsSmallerFont()
    {
        Assert.True(ScaleTextBox("A much longer line of alert text") < ScaleTextBox("Sent"));
    }

    [Fact]
    public void ScalingUtils_ReturnsLastSizeThatFits_AndMinimumWhenNoneFits()
    {
        using (Bitmap bitmap = new Bitmap(10, 10))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        using (Font font = new Font(FontFamily.GenericSansSerif, 10))
        {
            // The target height is 30 pixels and the search is limited to sizes 4 through 72.
            int size = ScalingUtils.getFontSizeForPixelHeight(graphics, font, 30, 4, 72);
            using (Font fits = new Font(font.FontFamily, size))
            using (Font tooTall = new Font(font.FontFamily, size + 1))
            {
                // The returned size must be the largest that fits: it measures at most 30 pixels
                // and one point more measures above 30, so the search neither stops early nor
                // overshoots.
                Assert.True(graphics.MeasureString("ABCDXYZ", fits).ToSize().Height <= 30);
                Assert.True(graphics.MeasureString("ABCDXYZ", tooTall).ToSize().Height > 30);
            }
            // The variant that returns a Font must pick the same size.
            Assert.Equal(size, ScalingUtils.getFontSizeForPixelHeightAndReturnFont(graphics, font, 30, 4, 72).Size);
            // No size in range fits a 1-pixel limit, so the minimum of 4 comes back.
            Assert.Equal(4, ScalingUtils.getFontSizeForPixelHeight(graphics, font, 1, 4, 72));
            Assert.True(ScalingUtils.getPixelWidthOfString(graphics, font, "ABCD ABCD") > ScalingUtils.getPixelWidthOfString(graphics, font, "ABCD"));
        }
    }
}
