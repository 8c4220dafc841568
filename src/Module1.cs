/*
 * Wraps a native balloon tooltip, held as a raw pointer, in a disposable managed class. Every
 * property and method first checks that pointer and, if it is set, forwards the call to a static
 * Module1 function. Colors are converted to the native 0x00BBGGRR layout, and booleans to 1/0, on
 * the way. The enums give the integer codes those functions take. The CrtImplementationDetails
 * types keep a stack of cleanup handlers that run when the AppDomain unloads or the process exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Threading;

public partial class GSOBalloon : IDisposable
{
    /// <summary>
    /// Native tooltip object that every member forwards to; while it is null, setters do nothing
    /// and getters return 0 or false.
    /// </summary>
    internal unsafe CPPToolTip* m_pBalloon;

    internal int m_hWnd;

    /// <summary>
    /// Packs red into the low byte, green into the next and blue into the next, dropping alpha. For
    /// example, ARGB FF-12-34-56 gives 0x00563412. The step (G | B&lt;&lt;8)&lt;&lt;8 | R is what
    /// builds that order.
    /// </summary>
    internal uint ToColorref(System.Drawing.Color color)
    {
        int h = color.ToArgb();
        return (uint)((h >> 8 & 255 | (h & 255) << 8) << 8 | h >> 16 & 255);
    }

    /// <summary>
    /// Reverses ToColorref, reading red from the low byte, then green, then blue; the
    /// three-argument FromArgb makes alpha 255, so 0x00563412 becomes R=0x12, G=0x34, B=0x56.
    /// </summary>
    internal System.Drawing.Color ToColor(uint colorref)
    {
        return System.Drawing.Color.FromArgb((int)colorref & 255, (int)(colorref >> 8) & 255, (int)(colorref >> 16) & 255);
    }

    /// <summary>
    /// Round-trips the text through the system default ANSI encoding, so characters that code page
    /// cannot represent come back as that encoding's fallback replacement rather than as the
    /// originals.
    /// </summary>
    internal string ToDefaultString(string str)
    {
        System.Text.Encoding ansi = System.Text.Encoding.Default;
        return ansi.GetString(System.Text.Encoding.Convert(System.Text.Encoding.UTF8, ansi, System.Text.Encoding.UTF8.GetBytes(str)));
    }

    private void DestroyBalloon()
    {
        ReleaseBalloon();
    }

    public unsafe byte Opaque
    {
        get
        {
            CPPToolTip* h = m_pBalloon;
            if (h != null)
            {
                return Module1.GetTransparency(h);
            }
            // Reported when no native balloon exists, so 0 cannot be told apart from a real
            // transparency of 0.
            return 0;
        }
        set
        {
            CPPToolTip* h = m_pBalloon;
            if (h != null)
            {
                Module1.SetTransparency(h, value);
            }
        }
    }

    /// <summary>
    /// Write-only; the current width cannot be read back through this wrapper.
    /// </summary>
    public unsafe int MaxWidth
    {
        set
        {
            CPPToolTip* h = m_pBalloon;
            if (h != null)
            {
                Module1.SetMaxTipWidth(h, value);
            }
        }
    }

    public unsafe bool EscapeSequencesEnabled
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            CPPToolTip* h = m_pBalloon;
            if (h != null)
            {
                // The native call takes an int flag, so true becomes 1 and false becomes 0.
                Module1.EnableEscapeSequences(h, value ? 1 : 0);
            }
        }
    }

    public unsafe bool HyperlinkEnabled
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            CPPToolTip* h = m_pBalloon;
            if (h != null)
            {
                Module1.EnableHyperlink(h, value ? 1 : 0);
            }
        }
    }

    public unsafe bool CloseButtonVisible
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            CPPToolTip* h = m_pBalloon;
            if (h != null)
            {
                return Module1.IsCloseButtonVisible(h);
            }
            return false;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            CPPToolTip* h = m_pBalloon;
            if (h != null)
            {
                // Unlike the other setters, the bool is passed through without being turned into
                // 1/0.
                Module1.ShowCloseButton(h, value);
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool IsVisible()
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            // Reads a 32-bit value at byte offset 32 inside the native object and passes it to
            // IsWindowVisible as the window handle; a nonzero result means visible.
            return Module1.IsWindowVisible(*(int*)((byte*)h + 32)) != 0;
        }
        return false;
    }

    public unsafe void SetShadow(int nOffsetX, int nOffsetY, byte nDarkenPercent, [MarshalAs(UnmanagedType.U1)] bool bGradient, int nDepthX, int nDepthY)
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            Module1.SetShadow(h, nOffsetX, nOffsetY, nDarkenPercent, bGradient ? 1 : 0, nDepthX, nDepthY);
        }
    }

    public unsafe void HideBalloon()
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            Module1.HideTooltip(h);
        }
    }

    public unsafe void SetBorder(System.Drawing.Color color, int nWidth, int nHeight)
    {
        if (m_pBalloon != null)
        {
            Module1.SetBorder(m_pBalloon, ToColorref(color), nWidth, nHeight);
        }
    }

    public unsafe void SetSize(EnumSizeIndex eSizeIndex, int nValue)
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            // The enum's position (0 to 8) is the index the native size table uses.
            Module1.SetSize(h, (int)eSizeIndex, nValue);
        }
    }

    public unsafe int GetSize(EnumSizeIndex eSizeIndex)
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            return Module1.GetSize(h, (int)eSizeIndex);
        }
        return 0;
    }

    public unsafe void SetColorBkType(EnumBkColorType eType)
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            Module1.SetColorBkType(h, (int)eType);
        }
    }

    public unsafe void SetColorBk(System.Drawing.Color clrBegin, System.Drawing.Color clrMid, System.Drawing.Color clrEnd)
    {
        if (m_pBalloon != null)
        {
            Module1.SetColorBk(m_pBalloon, ToColorref(clrBegin), ToColorref(clrMid), ToColorref(clrEnd));
        }
    }

    public unsafe void SetEffectBk(EnumBkEffect eEffect, byte nGranularity)
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            // Effect and granularity go together; the enum is passed as an unsigned code.
            Module1.SetEffectBk(h, (uint)eEffect, nGranularity);
        }
    }

    public unsafe void SetDirection(EnumToolTipDirection eDirection)
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            Module1.SetDirection(h, (uint)eDirection);
        }
    }

    public unsafe void Refresh()
    {
        CPPToolTip* h = m_pBalloon;
        if (h != null)
        {
            Module1.Refresh(h);
        }
    }

    /// <summary>
    /// Releases the balloon whatever the value of disposing, so an explicit Dispose and any other
    /// caller of this overload behave the same.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        ReleaseBalloon();
    }

    public void Dispose()
    {
        Dispose(true);
        // The native balloon is released by now, so finalization is no longer needed.
        GC.SuppressFinalize(this);
    }
}

public enum EnumBkColorType
{
    STANDARD = 0,

    SILVER = 1,

    BUTTON = 2,

    EXOTIC = 3,

    AQUA = 4,

    CHROME = 5,

    GOLD = 6,

    SUNNY = 7,

    JUNGLE = 8,

    SKY = 9,

    FIRE = 10
}

public enum EnumBkEffect
{
    SOLID = 0,

    HGRADIENT = 1,

    VGRADIENT = 2,

    HCGRADIENT = 3,

    HVGRADIENT = 4,

    THREEHGRADIENT = 5,

    THREEVGRADIENT = 6,

    NOISE = 7,

    DIAGSHADE = 8,

    HSHADE = 9,

    VSHADE = 10,

    HBUMP = 11,

    VBUMP = 12,

    SOFTBUMP = 13,

    HARDBUMP = 14,

    METAL = 15
}

/// <summary>
/// No explicit values, so members number from ROUNDED_CX = 0 to ANCHOR_OFFSET_CY = 8.
/// </summary>
public enum EnumSizeIndex
{
    ROUNDED_CX,

    ROUNDED_CY,

    MARGIN_CX,

    MARGIN_CY,

    ANCHOR_WIDTH,

    ANCHOR_HEIGHT,

    ANCHOR_MARGIN,

    ANCHOR_OFFSET_CX,

    ANCHOR_OFFSET_CY
}

/// <summary>
/// The high nibble picks the edge (0 top, 16 bottom, 32 left, 48 right) and the low nibble the
/// position on it; for example, 49 is right edge, second position.
/// </summary>
public enum EnumToolTipDirection
{
    TD_TOPEDGE_LEFT = 0,

    TD_TOPEDGE_RIGHT = 1,

    TD_TOPEDGE_CENTER = 2,

    TD_BOTTOMEDGE_LEFT = 16,

    TD_BOTTOMEDGE_RIGH = 17,

    TD_BOTTOMEDGE_CENTER = 18,

    TD_LEFTEDGE_TOP = 32,

    TD_LEFTEDGE_BOTTOM = 33,

    TD_LEFTEDGE_VCENTER = 34,

    TD_RIGHTEDGE_TOP = 48,

    TD_RIGHTEDGE_BOTTOM = 49,

    TD_RIGHTEDGE_VCENTER = 50
}

namespace CrtImplementationDetails
{
    /// <summary>
    /// Uses the inherited Stack as the handler list, so enumeration runs the handlers in reverse
    /// order of registration.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Guards every push and the final enumeration, so registering cannot race with running the
        /// handlers.
        /// </summary>
        private static object @lock;

        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // Prepares the delegate ahead of time so it can run inside the constrained region
                // at unload.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                // Exits only if Enter actually took the lock, so a failure during acquisition
                // cannot cause an unmatched Exit.
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created before the singleton, so AddHandler never meets a null lock.
            ModuleUninitializer.@lock = new object();
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler h = new EventHandler(this.SingletonDomainUnload);
            // The same callback is attached to both DomainUnload and ProcessExit.
            AppDomain.CurrentDomain.DomainUnload += h;
            AppDomain.CurrentDomain.ProcessExit += h;
        }

        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            IEnumerator h;
            IDisposable p;
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // Walks the stack in place, from newest handler to oldest, while holding the lock.
                h = base.GetEnumerator();
                try
                {
                    while (h.MoveNext())
                    {
                        ((EventHandler)h.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    // Disposes the enumerator if it supports it, even when a handler throws.
                    p = h as IDisposable;
                    if (p != null)
                    {
                        p.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }
    }

    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        /// <summary>
        /// Serialization constructor, needed to rebuild the [Serializable] exception from stored
        /// data.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}
