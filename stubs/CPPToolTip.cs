// Stand-in for the native C++ balloon tooltip window class (CPPToolTip) and the module's native
// functions (Module1), which cannot be had here. It keeps the values that it is given and shows
// the text in a plain borderless Windows Forms window; it draws no shapes, gradients, shadows,
// effects or HTML, which is the native renderer's work.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[StructLayout(LayoutKind.Explicit)]
internal unsafe struct CPPToolTip
{
    [FieldOffset(0)] internal int hWndParent;
    [FieldOffset(4)] internal int nMaxTipWidth;
    [FieldOffset(8)] internal byte nTransparency;
    [FieldOffset(9)] internal bool bCloseButton;
    [FieldOffset(12)] internal int bEscapeSequences;
    [FieldOffset(16)] internal int bHyperlink;
    [FieldOffset(20)] internal int nColorBkType;
    [FieldOffset(24)] internal uint nEffectBk;
    [FieldOffset(28)] internal byte nGranularity;
    // The tooltip's window handle, read 32 bytes in by GSOBalloon.IsVisible().
    [FieldOffset(32)] internal int hWndTip;
    [FieldOffset(36)] internal uint nDirection;
    [FieldOffset(40)] internal fixed int nSizes[9];
    [FieldOffset(76)] internal fixed uint crColorBk[3];
    [FieldOffset(88)] internal uint crBorder;
    [FieldOffset(92)] internal int nBorderWidth;
    [FieldOffset(96)] internal int nBorderHeight;
    // Offset x and y, darken percent, gradient flag, depth x and y.
    [FieldOffset(100)] internal fixed int nShadow[6];
}

internal static unsafe class Module1
{
    private static Form Window(CPPToolTip* tip)
    {
        return (Form)Control.FromHandle((IntPtr)tip->hWndTip);
    }

    internal static CPPToolTip* CreateTooltip(int hWndParent)
    {
        CPPToolTip* tip = (CPPToolTip*)Marshal.AllocHGlobal(sizeof(CPPToolTip));
        *tip = default(CPPToolTip);
        tip->hWndParent = hWndParent;
        Form form = new Form
        {
            FormBorderStyle = FormBorderStyle.None,
            ShowInTaskbar = false,
            StartPosition = FormStartPosition.Manual,
            TopMost = true,
            BackColor = SystemColors.Info
        };
        form.Controls.Add(new Label { Dock = DockStyle.Fill, ForeColor = SystemColors.InfoText });
        tip->hWndTip = form.Handle.ToInt32();
        return tip;
    }

    internal static void ShowTooltip(CPPToolTip* tip, int x, int y, string text)
    {
        Form form = Window(tip);
        Control label = form.Controls[0];
        label.Text = text;
        Size bounds = new Size(tip->nMaxTipWidth > 0 ? tip->nMaxTipWidth : int.MaxValue, 0);
        form.ClientSize = TextRenderer.MeasureText(text, label.Font, bounds, TextFormatFlags.WordBreak) + new Size(8, 8);
        Control parent = Control.FromHandle((IntPtr)tip->hWndParent);
        form.Location = parent != null ? parent.PointToScreen(new Point(x, y)) : new Point(x, y);
        form.Show();
    }

    internal static void HideTooltip(CPPToolTip* tip)
    {
        Window(tip).Hide();
    }

    internal static void Refresh(CPPToolTip* tip)
    {
        Window(tip).Refresh();
    }

    internal static void DestroyTooltip(CPPToolTip* tip)
    {
        Window(tip).Dispose();
        Marshal.FreeHGlobal((IntPtr)tip);
    }

    // user32's IsWindowVisible, answered from the Windows Forms control that owns the handle.
    internal static int IsWindowVisible(int hWnd)
    {
        // A handle that no Windows Forms control owns gives 0 in this stub, whereas user32's
        // IsWindowVisible reports the visibility of any window handle.
        Control control = Control.FromHandle((IntPtr)hWnd);
        return control != null && control.Visible ? 1 : 0;
    }

    internal static byte GetTransparency(CPPToolTip* tip)
    {
        return tip->nTransparency;
    }

    internal static void SetTransparency(CPPToolTip* tip, byte nTransparency)
    {
        tip->nTransparency = nTransparency;
    }

    internal static void SetMaxTipWidth(CPPToolTip* tip, int nWidth)
    {
        tip->nMaxTipWidth = nWidth;
    }

    internal static void EnableEscapeSequences(CPPToolTip* tip, int bEnable)
    {
        tip->bEscapeSequences = bEnable;
    }

    internal static void EnableHyperlink(CPPToolTip* tip, int bEnable)
    {
        tip->bHyperlink = bEnable;
    }

    internal static bool IsCloseButtonVisible(CPPToolTip* tip)
    {
        return tip->bCloseButton;
    }

    internal static void ShowCloseButton(CPPToolTip* tip, bool bShow)
    {
        tip->bCloseButton = bShow;
    }

    internal static void SetShadow(CPPToolTip* tip, int nOffsetX, int nOffsetY, byte nDarkenPercent, int bGradient, int nDepthX, int nDepthY)
    {
        tip->nShadow[0] = nOffsetX;
        tip->nShadow[1] = nOffsetY;
        tip->nShadow[2] = nDarkenPercent;
        tip->nShadow[3] = bGradient;
        tip->nShadow[4] = nDepthX;
        tip->nShadow[5] = nDepthY;
    }

    internal static void SetBorder(CPPToolTip* tip, uint crColor, int nWidth, int nHeight)
    {
        tip->crBorder = crColor;
        tip->nBorderWidth = nWidth;
        tip->nBorderHeight = nHeight;
    }

    internal static void SetSize(CPPToolTip* tip, int nSizeIndex, int nValue)
    {
        tip->nSizes[nSizeIndex] = nValue;
    }

    internal static int GetSize(CPPToolTip* tip, int nSizeIndex)
    {
        return tip->nSizes[nSizeIndex];
    }

    internal static void SetColorBkType(CPPToolTip* tip, int nType)
    {
        tip->nColorBkType = nType;
    }

    internal static void SetColorBk(CPPToolTip* tip, uint crBegin, uint crMid, uint crEnd)
    {
        tip->crColorBk[0] = crBegin;
        tip->crColorBk[1] = crMid;
        tip->crColorBk[2] = crEnd;
    }

    internal static void SetEffectBk(CPPToolTip* tip, uint nEffect, byte nGranularity)
    {
        tip->nEffectBk = nEffect;
        tip->nGranularity = nGranularity;
    }

    internal static void SetDirection(CPPToolTip* tip, uint nDirection)
    {
        tip->nDirection = nDirection;
    }
}
