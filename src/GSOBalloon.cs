using System;

public partial class GSOBalloon
{
    /// <summary>
    /// Creates the native balloon for the window whose handle is hWnd.
    /// </summary>
    public unsafe GSOBalloon(IntPtr hWnd)
    {
        m_hWnd = hWnd.ToInt32();
        m_pBalloon = Module1.CreateTooltip(m_hWnd);
    }

    ~GSOBalloon()
    {
        Dispose(false);
    }

    /// <summary>
    /// Shows the text at x and y in the client area of the balloon's window.
    /// </summary>
    public unsafe void ShowBalloon(int x, int y, string text)
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            Module1.ShowTooltip(h, x, y, ToDefaultString(text));
        }
    }

    private unsafe void ReleaseBalloon()
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            m_pBalloon = null;
            Module1.DestroyTooltip(h);
        }
    }
}
