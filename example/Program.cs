/*
 * Runs one window that owns a single balloon, styled once before the message loop starts; one
 * click handler toggles the balloon, and closing the window disposes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// Shows a balloon with the command line's text where the user clicks; the next click hides it.
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        string text = args.Length > 0 ? string.Join(" ", args) : "Hello";
        Form form = new Form { Text = "GSOBalloon example" };
        // Reading form.Handle creates the window before Application.Run, so the balloon is bound
        // to a live handle.
        GSOBalloon balloon = new GSOBalloon(form.Handle);
        balloon.MaxWidth = 200;
        balloon.CloseButtonVisible = true;
        balloon.SetBorder(Color.Navy, 1, 1);
        balloon.SetDirection(EnumToolTipDirection.TD_TOPEDGE_LEFT);
        form.MouseClick += (sender, e) =>
        {
            if (balloon.IsVisible())
            {
                balloon.HideBalloon();
            }
            else
            {
                balloon.ShowBalloon(e.X, e.Y, text);
            }
        };
        form.FormClosed += (sender, e) => balloon.Dispose();
        Application.Run(form);
    }
}
