// Stand-in for NI's helper library NationalInstruments.TestStand.Utility (and the TSUtils Win32
// helpers): small working replacements for the members the utility calls. Localizer replaces texts
// that are symbols of a string-file section; paths and files go to System.IO; LayoutPersister keeps
// window bounds and splitter positions in <public>/Cfg/Layout.ini; TSImages loads the .ico files
// under Components/Icons/; the launcher helpers start the program in the current application domain.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;

namespace NationalInstruments.TestStand.Utility
{
    public class Localizer
    {
        private readonly Engine mEngine;

        public Localizer(Engine engine)
        {
            mEngine = engine;
        }

        public Localizer(Engine engine, AxApplicationMgr applicationMgr)
            : this(engine)
        {
        }

        public void LocalizeForm(Form form, string section, bool localizeTestStandControls)
        {
            LocalizeControl(form, section);
            if (form.Menu != null)
            {
                LocalizeMenuItems(form.Menu.MenuItems, section);
            }
        }

        public void LocalizeNotifyIcon(NotifyIcon notifyIcon, string section)
        {
            notifyIcon.Text = Localize(notifyIcon.Text, section);
            if (notifyIcon.ContextMenuStrip != null)
            {
                LocalizeContextMenu(notifyIcon.ContextMenuStrip, section);
            }
        }

        public void LocalizeContextMenu(ContextMenuStrip contextMenu, string section)
        {
            LocalizeToolStripItems(contextMenu.Items, section);
        }

        private string Localize(string text, string section)
        {
            object found;
            var localized = string.IsNullOrEmpty(text) ? null : mEngine.GetResourceString(section, text, null, out found);
            return string.IsNullOrEmpty(localized) ? text : localized;
        }

        private void LocalizeControl(Control control, string section)
        {
            var text = Localize(control.Text, section);
            if (text != control.Text)
            {
                control.Text = text;
            }
            var listView = control as ListView;
            if (listView != null)
            {
                foreach (ColumnHeader column in listView.Columns)
                {
                    column.Text = Localize(column.Text, section);
                }
            }
            var toolStrip = control as ToolStrip;
            if (toolStrip != null)
            {
                LocalizeToolStripItems(toolStrip.Items, section);
            }
            if (control.ContextMenuStrip != null)
            {
                LocalizeContextMenu(control.ContextMenuStrip, section);
            }
            foreach (Control child in control.Controls)
            {
                LocalizeControl(child, section);
            }
        }

        private void LocalizeMenuItems(Menu.MenuItemCollection items, string section)
        {
            foreach (MenuItem item in items)
            {
                item.Text = Localize(item.Text, section);
                LocalizeMenuItems(item.MenuItems, section);
            }
        }

        private void LocalizeToolStripItems(ToolStripItemCollection items, string section)
        {
            foreach (ToolStripItem item in items)
            {
                item.Text = Localize(item.Text, section);
                var menuItem = item as ToolStripMenuItem;
                if (menuItem != null)
                {
                    LocalizeToolStripItems(menuItem.DropDownItems, section);
                }
            }
        }
    }

    public static class TSImages
    {
        private static ImageList sImageList;
        private static ImageList sLargeImageList;

        public static ImageList ImageList
        {
            get { return sImageList ?? (sImageList = LoadIcons(16)); }
        }

        public static ImageList LargeImageList
        {
            get { return sLargeImageList ?? (sLargeImageList = LoadIcons(32)); }
        }

        // Keys are the icon paths relative to Components/Icons, with backslashes: "folder\name.ico".
        private static ImageList LoadIcons(int size)
        {
            var list = new ImageList { ImageSize = new Size(size, size), ColorDepth = ColorDepth.Depth32Bit };
            foreach (var directory in Station.ComponentsDirectories.Select(components => Path.Combine(components, "Icons")).Where(Directory.Exists))
            {
                foreach (var file in Directory.GetFiles(directory, "*.ico", SearchOption.AllDirectories))
                {
                    var key = file.Substring(directory.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');
                    list.Images.Add(key, new Icon(file, size, size));
                }
            }
            return list;
        }
    }

    public static class LongPath
    {
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public static string GetFullPath(string path)
        {
            return Path.GetFullPath(path);
        }

        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }
    }

    public static class LongFile
    {
        public static void Copy(string sourceFileName, string destFileName)
        {
            File.Copy(sourceFileName, destFileName);
        }

        public static void Delete(string path)
        {
            File.Delete(path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }
    }

    public static class LongDirectory
    {
        public static bool Exists(string path)
        {
            return Directory.Exists(path);
        }
    }

    public class LongFileInfo
    {
        public LongFileInfo(string fullPath, NationalInstruments.TestStand.TSUtils.Win32.WIN32_FIND_DATAW findData)
        {
            var fileTime = ((long)findData.ftLastWriteTime.dwHighDateTime << 32) | (uint)findData.ftLastWriteTime.dwLowDateTime;
            LastWriteTime = DateTime.FromFileTime(fileTime);
        }

        public DateTime LastWriteTime { get; private set; }
    }

    public static class TSHelper
    {
        private const string EnvironmentArgument = "/env";

        public static string MakeEnvironmentArg(string environmentPath)
        {
            return string.IsNullOrEmpty(environmentPath) ? "" : " " + EnvironmentArgument + " \"" + environmentPath + "\"";
        }

        // Removes "/env <path>" from the arguments and returns the path ("" when absent).
        public static string ParseEnvironmentPathFromArgs(ref string[] args, bool displayErrors, string applicationName)
        {
            var list = args.ToList();
            var index = list.FindIndex(arg => string.Equals(arg.Trim(), EnvironmentArgument, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index + 1 >= list.Count)
            {
                return "";
            }
            var path = list[index + 1].Trim().Trim('"');
            list.RemoveRange(index, 2);
            args = list.ToArray();
            return path;
        }

        public static Image GetTestStandSplashImage()
        {
            var image = new Bitmap(767, 439);
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.Clear(SystemColors.Window);
            }
            return image;
        }

        public static void DoSynchronousGCForCOMObjectDestruction()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }

    public static class ApplicationWrapper
    {
        // A main form whose application manager shut down while it was made (an early exit) is not run.
        public static void Run(Form mainForm)
        {
            if (mainForm.IsDisposed || mainForm.Controls.OfType<AxApplicationMgr>().Any(applicationMgr => applicationMgr.IsShutDown))
            {
                return;
            }
            WindowMessageReceiver.Start(mainForm);
            try
            {
                Application.Run(mainForm);
            }
            finally
            {
                WindowMessageReceiver.Stop();
            }
        }
    }

    public enum InternalStartupOptions
    {
        OpenInTestMode
    }

    public class EngineInitializationSettings
    {
        public void SetInternalStartupOption(InternalStartupOptions option, int value)
        {
            // The stand-in station has no startup options.
        }
    }

    public static class LaunchTestStandApplicationInNewDomain
    {
        public delegate void MainEntryPointDelegateWithArgs(string[] args);

        public delegate void DisplayErrorMessageDelegate(string caption, string message);

        // Runs the entry point in the current application domain; "/env <path>" selects the station's
        // environment when parseArgs is set. Errors go to displayErrorMessage.
        public static void LaunchProtected(MainEntryPointDelegateWithArgs mainEntryPoint, string[] args, string applicationName,
            DisplayErrorMessageDelegate displayErrorMessage, bool parseArgs)
        {
            try
            {
                if (parseArgs)
                {
                    Station.EnvironmentPath = TSHelper.ParseEnvironmentPathFromArgs(ref args, true, applicationName);
                }
                mainEntryPoint(args);
            }
            catch (Exception exception)
            {
                displayErrorMessage(applicationName, exception.Message);
            }
        }
    }

    public static class Menus
    {
        public static void RemoveMenuCommands(MainMenu menu, bool removeSeparators, bool removeSubMenus)
        {
            // The stand-in application manager inserts no TestStand commands into menus.
        }
    }

    public static class ErrorMessage
    {
        public static string AppendCodeAndDescription(AxApplicationMgr applicationMgr, string errorMessage, int errorCode)
        {
            return errorMessage + Environment.NewLine + Environment.NewLine + "Error code: " + errorCode;
        }
    }

    public class AutoWaitCursor : IDisposable
    {
        private readonly Cursor mPrevious = Cursor.Current;

        public AutoWaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = mPrevious;
        }
    }

    public static class WindowsVistaHelper
    {
        public static bool HasAdministrativeRight()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static bool IsWindowsVistaOrHigher()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }
    }

    public static class LayoutPersister
    {
        private static PropertyObjectFile OpenLayoutFile()
        {
            var file = new PropertyObjectFile { Path = Path.Combine(Station.CfgDirectory, "Layout.ini") };
            if (File.Exists(file.Path))
            {
                file.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
            }
            return file;
        }

        public static void LoadBounds(AxApplicationMgr applicationMgr, Form form)
        {
            var data = OpenLayoutFile().Data;
            var key = form.Name + ".Bounds";
            if (data.Exists(key, 0))
            {
                var bounds = new Rectangle((int)data.GetValNumber(key + ".X", 0), (int)data.GetValNumber(key + ".Y", 0),
                    (int)data.GetValNumber(key + ".Width", 0), (int)data.GetValNumber(key + ".Height", 0));
                if (Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(bounds)))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Bounds = bounds;
                }
            }
        }

        public static void LoadSizes(AxApplicationMgr applicationMgr, params Control[] controls)
        {
            var data = OpenLayoutFile().Data;
            foreach (var splitContainer in controls.OfType<SplitContainer>())
            {
                var key = splitContainer.Name + ".SplitterDistance";
                if (data.Exists(key, 0))
                {
                    splitContainer.SplitterDistance = (int)data.GetValNumber(key, 0);
                }
            }
        }

        public static void SaveBounds(AxApplicationMgr applicationMgr, Form form)
        {
            var file = OpenLayoutFile();
            var bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            var key = form.Name + ".Bounds";
            const int insert = (int)PropertyOptions.PropOption_InsertIfMissing;
            file.Data.SetValNumber(key + ".X", insert, bounds.X);
            file.Data.SetValNumber(key + ".Y", insert, bounds.Y);
            file.Data.SetValNumber(key + ".Width", insert, bounds.Width);
            file.Data.SetValNumber(key + ".Height", insert, bounds.Height);
            file.WriteFile(WriteFileFormat.WriteFileFormat_Ini);
        }

        public static void SaveSizes(AxApplicationMgr applicationMgr, params Control[] controls)
        {
            var file = OpenLayoutFile();
            foreach (var splitContainer in controls.OfType<SplitContainer>())
            {
                file.Data.SetValNumber(splitContainer.Name + ".SplitterDistance", (int)PropertyOptions.PropOption_InsertIfMissing, splitContainer.SplitterDistance);
            }
            file.WriteFile(WriteFileFormat.WriteFileFormat_Ini);
        }
    }
}

namespace NationalInstruments.TestStand.TSUtils
{
    public static class Win32
    {
        private const uint ABM_GETTASKBARPOS = 5;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int Width
            {
                get { return Right - Left; }
            }

            public int Height
            {
                get { return Bottom - Top; }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct APPBARDATA
        {
            public int cbSize;
            public RECT rc;

            public static APPBARDATA GetNewInstance()
            {
                return new APPBARDATA { cbSize = Marshal.SizeOf(typeof(APPBARDATA)) };
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATAW
        {
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public string cFileName;
        }

        // Answers a taskbar 40 pixels high along the bottom of the primary screen.
        public static void SHAppBarMessage(uint message, ref APPBARDATA data)
        {
            // Other messages leave data as it was, and nothing is returned. The Windows shell
            // function returns a value and handles the other app-bar messages, and for this one it
            // reports the taskbar's real bounds.
            if (message == ABM_GETTASKBARPOS)
            {
                var bounds = Screen.PrimaryScreen.Bounds;
                data.rc = new RECT { Left = bounds.Left, Top = bounds.Bottom - 40, Right = bounds.Right, Bottom = bounds.Bottom };
            }
        }
    }
}
