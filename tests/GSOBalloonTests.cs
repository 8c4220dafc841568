/*
 * Checks the balloon's behaviour with xUnit: showing and then hiding changes what IsVisible
 * reports, style setters read back what they were given, and colours round-trip through COLORREF.
 * After Dispose, the calls tried are expected to do nothing and to read back zero or false.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class GSOBalloonTests
{
    [Fact]
    public void ShowThenHide()
    {
        using (Form form = new Form())
        {
            form.Show();
            using (GSOBalloon balloon = new GSOBalloon(form.Handle))
            {
                balloon.ShowBalloon(10, 20, "Hello");
                Assert.True(balloon.IsVisible());
                balloon.HideBalloon();
                Assert.False(balloon.IsVisible());
            }
        }
    }

    [Fact]
    public void StyleIsKept()
    {
        using (Form form = new Form())
        using (GSOBalloon balloon = new GSOBalloon(form.Handle))
        {
            balloon.SetSize(EnumSizeIndex.ROUNDED_CX, 7);
            balloon.SetSize(EnumSizeIndex.ANCHOR_OFFSET_CY, 9);
            Assert.Equal(7, balloon.GetSize(EnumSizeIndex.ROUNDED_CX));
            Assert.Equal(9, balloon.GetSize(EnumSizeIndex.ANCHOR_OFFSET_CY));
            balloon.Opaque = 30;
            Assert.Equal(30, balloon.Opaque);
            balloon.CloseButtonVisible = true;
            Assert.True(balloon.CloseButtonVisible);
            balloon.CloseButtonVisible = false;
            Assert.False(balloon.CloseButtonVisible);
            Color color = Color.FromArgb(0x11, 0x22, 0x33);
            // COLORREF keeps red in the low byte, so R 0x11, G 0x22, B 0x33 give 0x00332211.
            Assert.Equal(0x00332211u, balloon.ToColorref(color));
            // ToArgb values are compared because Color equality also weighs a colour's name and
            // kind, not only its channels.
            Assert.Equal(color.ToArgb(), balloon.ToColor(0x00332211u).ToArgb());
        }
    }

    [Fact]
    public void NothingAfterDispose()
    {
        using (Form form = new Form())
        {
            form.Show();
            GSOBalloon balloon = new GSOBalloon(form.Handle);
            balloon.SetSize(EnumSizeIndex.MARGIN_CX, 5);
            balloon.CloseButtonVisible = true;
            balloon.ShowBalloon(1, 1, "Bye");
            balloon.Dispose();
            // These calls come after the native balloon is released, so they must neither throw
            // nor store anything; the margin set to 5 before Dispose now reads 0.
            balloon.SetSize(EnumSizeIndex.MARGIN_CX, 6);
            balloon.CloseButtonVisible = true;
            balloon.ShowBalloon(1, 1, "Bye");
            balloon.HideBalloon();
            Assert.False(balloon.IsVisible());
            Assert.Equal(0, balloon.GetSize(EnumSizeIndex.MARGIN_CX));
            Assert.False(balloon.CloseButtonVisible);
            // A second Dispose must be tolerated.
            balloon.Dispose();
        }
    }
}
