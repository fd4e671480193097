/*
 * Reads and rearranges the icons on the Windows desktop by sending messages to the list view that
 * shows them, which runs in another process. GetDesktopIconPositions allocates a page in that
 * process and has the list view copy each item's text and position into it. It reads them back,
 * pairs each icon with a file in the user's desktop folder and resolves shortcut targets.
 * MoveIconsToRight takes those lines, picks the icons whose target is wanted and stacks them in a
 * column at the screen's right edge, shifted for a taskbar on the left or top. The static icon
 * helpers ask the shell for a file type's icon and return a copy whose native handle has been
 * released.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace DiscMounter
{
    /// <summary>
    /// Everything here is static except MoveIconsToRight and its two taskbar helpers, which need an
    /// instance though they read no instance state.
    /// </summary>
    internal class SaveDesktopIcons
    {
        #region Enums
        /// <summary>
        /// Picks the size flag that GetIconImage and GetIconImageFromExtension add: Small adds
        /// SHGFI_SMALLICON, Large adds nothing because SHGFI_LARGEICON is zero, and System adds
        /// SHGFI_SHELLICONSIZE; any other value also gets the large icon.
        /// </summary>
        public enum IconSize
        {
            Small = 0,
            Large = 1,
            System = 2
        }

        /// <summary>
        /// This struct is copied byte for byte into the list view's process, so its field order and
        /// sizes must match what that process reads; the pointer-sized fields make its size differ
        /// between 32- and 64-bit builds.
        /// </summary>
        public struct LVITEM
        {
            public int mask;
            public int iItem;
            public int iSubItem;
            public int state;
            public int stateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public IntPtr lParam;
            public int iIndent;
            public int iGroupId;
            public int cColumns;
            public IntPtr puColumns;
        }

        /// <summary>
        /// Single-bit values, meant to be combined with | into one flags argument.
        /// </summary>
        public enum Redraw_Flags
        {
            RDW_INVALIDATE = 0x0001,
            RDW_INTERNALPAINT = 0x0002,
            RDW_ERASE = 0x0004,

            RDW_VALIDATE = 0x0008,
            RDW_NOINTERNALPAINT = 0x0010,
            RDW_NOERASE = 0x0020,

            RDW_NOCHILDREN = 0x0040,
            RDW_ALLCHILDREN = 0x0080,

            RDW_UPDATENOW = 0x0100,
            RDW_ERASENOW = 0x0200,

            RDW_FRAME = 0x0400,
            RDW_NOFRAME = 0x0800
        }

        /// <summary>
        /// No CharSet is given here or on the SHGetFileInfo import, so both default to ANSI; the
        /// fixed 256- and 80-character strings are then marshalled as single-byte text, which keeps
        /// the struct in step with the function.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public int dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// SHGFI_LARGEICON is zero, so it cannot be tested with &amp; and is what is left when
        /// neither SHGFI_SMALLICON nor SHGFI_SHELLICONSIZE is set.
        /// </summary>
        [Flags]
        private enum SHGetFileInfoConstants : int
        {
            SHGFI_ICON = 0x100,
            SHGFI_DISPLAYNAME = 0x200,
            SHGFI_TYPENAME = 0x400,
            SHGFI_ATTRIBUTES = 0x800,
            SHGFI_ICONLOCATION = 0x1000,
            SHGFI_EXETYPE = 0x2000,
            SHGFI_SYSICONINDEX = 0x4000,
            SHGFI_LINKOVERLAY = 0x8000,
            SHGFI_SELECTED = 0x10000,
            SHGFI_ATTR_SPECIFIED = 0x20000,
            SHGFI_LARGEICON = 0x0,
            SHGFI_SMALLICON = 0x1,
            SHGFI_OPENICON = 0x2,
            SHGFI_SHELLICONSIZE = 0x4,
            SHGFI_PIDL = 0x8,
            SHGFI_USEFILEATTRIBUTES = 0x10,
            SHGFI_ADDOVERLAYS = 0x20,
            SHGFI_OVERLAYINDEX = 0x40,
        }

        private const Int32 FILE_ATTRIBUTE_NORMAL = 0x80;
        /// <summary>
        /// Used as the item text limit in characters; the local text buffer is twice this in bytes,
        /// 512, because the text is UTF-16.
        /// </summary>
        private const Int32 MAX_PATH = 256;
        #endregion

        #region Functions
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 SystemParametersInfo(Int32 uAction, Int32 uParam, String lpvParam, Int32 fuWinIni);

        [DllImport("user32.dll")]
        private extern static IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("User32.dll")]
        protected static extern Boolean ShowWindow(IntPtr hWnd, Int32 flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// This overload passes a plain number as lParam, as for the item count and the packed icon
        /// position.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 SendMessage(IntPtr hWnd, UInt32 Msg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// This overload passes an address as lParam; here it is always an address inside the list
        /// view's process.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 SendMessage(IntPtr hWnd, UInt32 Msg, Int32 wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern Int32 SetWindowLong(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);

        [DllImport("user32.dll")]
        private static extern Boolean SetLayeredWindowAttributes(IntPtr hwnd, UInt32 crKey, Byte bAlpha, UInt32 dwFlags);

        [DllImport("kernel32.dll")]
        public static extern IntPtr VirtualAllocEx(IntPtr hProcess, IntPtr lpAddress, UInt32 dwSize, UInt32 flAllocationType, UInt32 flProtect);

        [DllImport("kernel32.dll")]
        public static extern Boolean VirtualFreeEx(IntPtr hProcess, IntPtr lpAddress, UInt32 dwSize, UInt32 dwFreeType);

        [DllImport("kernel32.dll")]
        public static extern Boolean CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll")]
        public static extern Boolean WriteProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, IntPtr lpBuffer, Int32 nSize, ref UIntPtr vNumberOfBytesWritten);

        [DllImport("kernel32.dll")]
        public static extern Boolean ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, IntPtr lpBuffer, Int32 nSize, ref UIntPtr vNumberOfBytesRead);

        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(UInt32 dwDesiredAccess, Boolean bInheritHandle, UInt32 dwProcessId);

        [DllImport("user32.dll")]
        public static extern UInt32 GetWindowThreadProcessId(IntPtr hWnd, out UInt32 dwProcessId);

        [DllImport("shell32")]
        private static extern IntPtr SHGetFileInfo(string pszPath, int dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);
        #endregion

        #region Virables
        /// <summary>
        /// List-view message numbers are offsets from LVM_FIRST, e.g. LVM_GETITEMCOUNT is 0x1004,
        /// LVM_SETITEMPOSITION 0x100F, LVM_GETITEMPOSITION 0x1010 and LVM_GETITEMW 0x104B.
        /// </summary>
        private const UInt32 LVM_FIRST = 0x1000;
        private const UInt32 LVM_GETITEMCOUNT = LVM_FIRST + 4;
        private const UInt32 LVM_SETITEMPOSITION = LVM_FIRST + 15;
        private const UInt32 LVM_GETITEMPOSITION = LVM_FIRST + 16;
        private const UInt32 LVM_GETITEMW = LVM_FIRST + 75;
        /// <summary>
        /// These three rights are requested together: VM_OPERATION covers allocating and freeing
        /// memory in the target, VM_READ and VM_WRITE cover the memory copies.
        /// </summary>
        private const UInt32 PROCESS_VM_OPERATION = 0x0008;
        private const UInt32 PROCESS_VM_READ = 0x0010;
        private const UInt32 PROCESS_VM_WRITE = 0x0020;
        /// <summary>
        /// MEM_RESERVE | MEM_COMMIT reserves and backs the page in one call; MEM_RELEASE frees the
        /// whole region and must be given a size of zero.
        /// </summary>
        private const UInt32 MEM_COMMIT = 0x1000;
        private const UInt32 MEM_RELEASE = 0x8000;
        private const UInt32 MEM_RESERVE = 0x2000;
        private const UInt32 PAGE_READWRITE = 4;
        const int LVIF_TEXT = 0x0001;
        private const Int32 TV_FIRST = 0x1100;
        private const Int32 TVM_SETIMAGELIST = TV_FIRST + 9;
        private const Int32 TVSIL_NORMAL = 0;
        private const Int32 GWL_EXSTYLE = -20;
        private const Int32 WS_EX_TRANSPARENT = 0x20;
        private const Int32 WS_EX_LAYERED = 0x80000;
        private const Int32 LWA_ALPHA = 0x2;
        private const Int32 LWA_COLORKEY = 0x1;
        private const Int32 SPI_SETDESKWALLPAPER = 20;
        private const Int32 SPIF_SENDCHANGE = 0x2;
        private const Int32 ABM_QUERYPOS = 0x00000002;
        private const Int32 SW_SHOWNOACTIVATE = 4;

        [StructLayout(LayoutKind.Sequential)]
        private struct APP_BAR_DATA
        {
            public Int32 cbSize;
            public IntPtr hWnd;
            public Int32 uCallbackMessage;
            public Int32 uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
            public RECT(Int32 left, Int32 top, Int32 right, Int32 bottom)
            {
                this.left = left; this.top = top; this.right = right; this.bottom = bottom;
            }
            /// <summary>
            /// Turns a corner and a size into edges, e.g. (10, 20, 30, 40) gives left 10, top 20,
            /// right 40, bottom 60.
            /// </summary>
            public static RECT FromXYWH(Int32 x, Int32 y, Int32 width, Int32 height)
            {
                return new RECT(x, y, x + width, y + height);
            }
        }

        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        private static extern Int32 SHAppBarMessage(Int32 dwMessage, ref APP_BAR_DATA abd);
        #endregion

        #region Functions
        /// <summary>
        /// Returns one "index,name,target,x,y" line per desktop icon whose text is the name of a
        /// file in the user's desktop folder, with or without its extension; icons with no match
        /// are left out.
        /// </summary>
        public static StringCollection GetDesktopIconPositions()
        {
            // GetDesktopIconsCount looks the same window up again on its own; the count is taken
            // once, so icons added while the loop runs are not read.
            IntPtr lViewHandle = GetDesktopHandle();

            String lFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            StringCollection lStringCollection = new StringCollection();

            Int32 lIconCount = GetDesktopIconsCount();

            UInt32 lProcessId;
            // The list view dereferences the pointers in its messages inside its own process, so
            // the item and its text buffer must live in that process's memory rather than in this
            // one.
            GetWindowThreadProcessId(lViewHandle, out lProcessId);
            IntPtr lProcessHandle = OpenProcess(PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE, false, lProcessId);
            // One 4096-byte page holds an LVITEM at its start followed by the text buffer; the
            // LVITEM plus 512 bytes fits well within it.
            IntPtr lRemoteBuffer = VirtualAllocEx(lProcessHandle, System.IntPtr.Zero, 0x1000, MEM_RESERVE | MEM_COMMIT, PAGE_READWRITE);

            try
            {
                for (Int32 i = 0; i < lIconCount; i++)
                {
                    // cchTextMax counts characters and LVM_GETITEMW writes UTF-16, so the buffer
                    // holds two bytes for each of the MAX_PATH characters.
                    Byte[] lName = new Byte[MAX_PATH * 2];
                    // A one-element array is used so the struct can be pinned and its address
                    // handed to WriteProcessMemory.
                    LVITEM[] lItem = new LVITEM[1];
                    lItem[0].mask = LVIF_TEXT;
                    lItem[0].iItem = i;
                    lItem[0].iSubItem = 0;
                    lItem[0].cchTextMax = MAX_PATH;
                    // The text pointer lands right after the LVITEM in the remote page, e.g. base
                    // + 60 with a 32-bit layout.
                    lItem[0].pszText = IntPtr.Add(lRemoteBuffer, Marshal.SizeOf(typeof(LVITEM)));

                    UIntPtr lBytes = UIntPtr.Zero;

                    // Each array is pinned while native code holds its address, so the collector
                    // cannot move it; the item must be copied into the remote page before the
                    // message asks the list view to fill it.
                    GCHandle lItemHandle = GCHandle.Alloc(lItem, GCHandleType.Pinned);
                    WriteProcessMemory(lProcessHandle, lRemoteBuffer, lItemHandle.AddrOfPinnedObject(), Marshal.SizeOf(typeof(LVITEM)), ref lBytes);
                    lItemHandle.Free();

                    // The list view writes the item text into the remote buffer.
                    SendMessage(lViewHandle, LVM_GETITEMW, i, lRemoteBuffer);

                    GCHandle lNameHandle = GCHandle.Alloc(lName, GCHandleType.Pinned);
                    ReadProcessMemory(lProcessHandle, IntPtr.Add(lRemoteBuffer, Marshal.SizeOf(typeof(LVITEM))), lNameHandle.AddrOfPinnedObject(), lName.Length, ref lBytes);
                    lNameHandle.Free();
                    // lBytes is the count from the read just made, so the whole buffer is decoded.
                    // The name ends at its first null: what follows may be left in the remote
                    // buffer from a longer name before it.
                    String lItemName = Encoding.Unicode.GetString(lName, 0, (Int32)lBytes.ToUInt32());
                    lItemName = lItemName.Split('\0')[0];

                    // The list view writes a POINT at the start of the page and so overwrites the
                    // LVITEM there; this does no harm because the item is written anew on the next
                    // pass.
                    SendMessage(lViewHandle, LVM_GETITEMPOSITION, i, lRemoteBuffer);
                    // Point holds two Int32 values, the same 8-byte layout as the native POINT, so
                    // the read copies straight into it.
                    Point[] lItemPoint = new Point[1];
                    GCHandle lPointHandle = GCHandle.Alloc(lItemPoint, GCHandleType.Pinned);
                    ReadProcessMemory(lProcessHandle, lRemoteBuffer, lPointHandle.AddrOfPinnedObject(), Marshal.SizeOf(typeof(Point)), ref lBytes);
                    lPointHandle.Free();
                    Point lPoint = lItemPoint[0];

                    ArrayList lFiles = new ArrayList();

                    // The folder is listed anew for each icon; Directory.GetFiles returns files
                    // only, so icons for subfolders and for items outside this folder never match
                    // and are left out.
                    lFiles.AddRange(Directory.GetFiles(lFolderPath));

                    // The loop stops at the first match, so if "Notes.txt" and "Notes.lnk" both
                    // match the text "Notes", the one listed first by GetFiles decides the name
                    // and the target.
                    for (Int32 j = 0; j < lFiles.Count; j++)
                    {
                        String lFile = (String)lFiles[j];
                        // The icon text is the file's name, with its extension when the desktop
                        // shows it; the displayed name is replaced by the name without it.
                        if (lItemName == Path.GetFileNameWithoutExtension(lFile) || lItemName == Path.GetFileName(lFile))
                        {
                            // For example, an icon showing "Notes.txt" is stored as "Notes".
                            lItemName = Path.GetFileNameWithoutExtension(lFile);

                            String lTargetPath = String.Empty;

                            // The extension test is case-sensitive, so only files ending exactly
                            // in ".lnk" get a target; every other match keeps an empty target
                            // field.
                            if (File.Exists(lFile) && Path.GetExtension(lFile) == ".lnk")
                            {
                                // The shortcut file is read through the Windows Script Host shell
                                // object, whose TargetPath gives the path the shortcut points at.
                                IWshRuntimeLibrary.IWshShell_Class lShell = new IWshRuntimeLibrary.IWshShell_ClassClass();
                                IWshRuntimeLibrary.WshShortcut lShortCut = (IWshRuntimeLibrary.WshShortcut)lShell.CreateShortcut(lFile);
                                lTargetPath = lShortCut.TargetPath;
                            }

                            // The index is the item's place in the list view, which
                            // MoveIconsToRight later passes back to LVM_SETITEMPOSITION; a plain
                            // file gives a line such as "0,Notes,,16,2".
                            lStringCollection.Add(String.Format("{0},{1},{2},{3},{4}", i, lItemName, lTargetPath, lPoint.X, lPoint.Y));

                            break;
                        }
                    }

                    lItemName = null;
                    lItemPoint = null;
                    lName = null;
                    lItem = null;
                }
            }
            finally
            {
                // The finally block runs even if a step in the loop throws, so the remote page is
                // released and the process handle closed either way.
                VirtualFreeEx(lProcessHandle, lRemoteBuffer, 0, MEM_RELEASE);
                CloseHandle(lProcessHandle);
            }

            return lStringCollection;
        }

        /// <summary>
        /// Walks down from the top-level ProgMan window to its SHELLDLL_DefView child and then to
        /// that child's SysListView32; each lookup takes the first child of that class.
        /// </summary>
        public static IntPtr GetDesktopHandle()
        {
            IntPtr lProgman = FindWindow("ProgMan", null);
            IntPtr lShelldll_defview = FindWindowEx(lProgman, IntPtr.Zero, "SHELLDLL_DefView", null);
            IntPtr lSyslistview32 = FindWindowEx(lShelldll_defview, IntPtr.Zero, "SysListView32", null);
            return lSyslistview32;
        }

        /// <summary>
        /// LVM_GETITEMCOUNT takes no arguments and returns the item count as the SendMessage
        /// result.
        /// </summary>
        public static Int32 GetDesktopIconsCount()
        {
            IntPtr lViewHandle = GetDesktopHandle();
            return SendMessage(lViewHandle, LVM_GETITEMCOUNT, 0, 0);
        }

        /// <summary>
        /// With SHGFI_USEFILEATTRIBUTES the shell does not open the file and picks the icon from
        /// the name and the attributes passed, here 0, so the path does not have to exist.
        /// </summary>
        public static Icon GetIconImage(String file, IconSize iconSize)
        {
            SHFILEINFO shfi = new SHFILEINFO();
            SHGetFileInfoConstants flags = SHGetFileInfoConstants.SHGFI_ICON |
                                            SHGetFileInfoConstants.SHGFI_USEFILEATTRIBUTES;
            switch (iconSize)
            {
                case IconSize.Small:
                    flags |= SHGetFileInfoConstants.SHGFI_SMALLICON;
                    break;
                case IconSize.Large:
                    break;
                case IconSize.System:
                    flags |= SHGetFileInfoConstants.SHGFI_SHELLICONSIZE;
                    break;
            }
            SHGetFileInfo(file, 0,
                ref shfi, (uint)Marshal.SizeOf(shfi), (uint)flags);
            return GetManagedIcon(Icon.FromHandle(shfi.hIcon));
        }

        /// <summary>
        /// The body is the same as GetIconImage; only the string passed differs, an extension such
        /// as ".txt" being enough for the shell to choose the icon.
        /// </summary>
        public static Icon GetIconImageFromExtension(String extension, IconSize iconSize)
        {
            SHFILEINFO shfi = new SHFILEINFO();
            SHGetFileInfoConstants flags = SHGetFileInfoConstants.SHGFI_ICON |
                                            SHGetFileInfoConstants.SHGFI_USEFILEATTRIBUTES;
            switch (iconSize)
            {
                case IconSize.Small:
                    flags |= SHGetFileInfoConstants.SHGFI_SMALLICON;
                    break;
                case IconSize.Large:
                    break;
                case IconSize.System:
                    flags |= SHGetFileInfoConstants.SHGFI_SHELLICONSIZE;
                    break;
            }
            SHGetFileInfo(extension, 0,
                ref shfi, (uint)Marshal.SizeOf(shfi), (uint)flags);
            return GetManagedIcon(Icon.FromHandle(shfi.hIcon));
        }

        /// <summary>
        /// The clone is what the caller gets; the handle the shell returned is destroyed, so the
        /// argument must not be used after this call.
        /// </summary>
        public static Icon GetManagedIcon(Icon UnmanagedIcon)
        {
            Icon lReturnIcon = (Icon)UnmanagedIcon.Clone();
            DestroyIcon(UnmanagedIcon.Handle);
            return lReturnIcon;
        }

        /// <summary>
        /// Moves the desktop icons whose shortcut target is one of targets into one column at the
        /// right edge of the primary screen's working area, from its top down.
        /// </summary>
        public void MoveIconsToRight(StringCollection targets)
        {
            IntPtr lViewHandle = GetDesktopHandle();
            Rectangle lWorkingRectangle = Screen.PrimaryScreen.WorkingArea;
            Size lSpacing = SystemInformation.IconSpacingSize;
            // The column sits one icon width in from the right of the working area, e.g. a width
            // of 1920 with a spacing of 75 gives 1845.
            Int32 lX = lWorkingRectangle.Width - lSpacing.Width;
            Int32 lY = 0;

            // The list view's coordinates start at the screen's corner, so a taskbar on the left
            // or top edge shifts the column by its size.
            Int32 lTaskbarPosition = this.GetTaskbarPosition();
            // For example, a 40-pixel taskbar on the left gives a working area at x 40 that is
            // 1880 wide, so 1880 - 75 + 40 = 1845, the same right edge as with no taskbar there.
            if (lTaskbarPosition == 1)
            {
                lX += this.GetTaskbarDifference();
            }
            else if (lTaskbarPosition == 2)
            {
                lY += this.GetTaskbarDifference();
            }

            foreach (String lIcon in GetDesktopIconPositions())
            {
                // Lines are "index,name,target,x,y"; the target is counted from the end, since a
                // name may hold a comma.
                String[] lFields = lIcon.Split(',');
                if (targets.Contains(lFields[lFields.Length - 3]))
                {
                    // LVM_SETITEMPOSITION takes x in the low 16 bits and y in the high 16 bits,
                    // e.g. x 1845 and y 75 give 1845 + 75 * 65536 = 4917045.
                    SendMessage(lViewHandle, LVM_SETITEMPOSITION, Int32.Parse(lFields[0]), lX | (lY << 16));
                    // Each moved icon goes one spacing height below the last, in the order
                    // GetDesktopIconPositions returned them.
                    lY += lSpacing.Height;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the working area starts at the screen's corner (taskbar at the bottom or
        /// right), 1 when it starts further right and 2 when it starts lower; the Y test runs last,
        /// so it wins if both differ.
        /// </summary>
        private Int32 GetTaskbarPosition()
        {
            Rectangle workingRectangle = Screen.PrimaryScreen.WorkingArea;
            Rectangle screenRectangle = Screen.PrimaryScreen.Bounds;
            Int32 taskbarPosition = 0;
            if (!screenRectangle.Location.X.Equals(workingRectangle.X))
            {
                taskbarPosition = 1;
            }
            if (!screenRectangle.Location.Y.Equals(workingRectangle.Location.Y))
            {
                taskbarPosition = 2;
            }
            return taskbarPosition;
        }

        /// <summary>
        /// The primary screen's bounds start at (0, 0), so the working area's x or y is the size of
        /// a taskbar on the left or top; as in GetTaskbarPosition, y wins if both differ.
        /// </summary>
        private Int32 GetTaskbarDifference()
        {
            Rectangle workingRectangle = Screen.PrimaryScreen.WorkingArea;
            Rectangle screenRectangle = Screen.PrimaryScreen.Bounds;
            Int32 taskbarLocation = 0;
            if (!screenRectangle.Location.X.Equals(workingRectangle.Location.X))
            {
                taskbarLocation = workingRectangle.Location.X;
            }
            if (!screenRectangle.Location.Y.Equals(workingRectangle.Location.Y))
            {
                taskbarLocation = workingRectangle.Location.Y;
            }
            return taskbarLocation;
        }
        #endregion
    }
}
