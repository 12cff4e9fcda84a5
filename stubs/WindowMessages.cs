// Stand-in for the Win32 wrappers of NI's helper library (NationalInstruments.TestStand.Utility):
// named mutexes, finding a window by its title and sending it a WM_COPYDATA string, across the
// processes of this machine. A mutex is a locked file in the temporary folder (Mono's named Mutex
// does not cross processes). Each program that runs ApplicationWrapper.Run listens on a loopback TCP
// port that it records in <temp>/TestStandStandIn.Windows/<display>/<process id>; FindWindow asks each of them
// for a window with that title (found through X11, whose WM_NAME is a form's Text), and
// SendStringMessage has the owner call that window's WndProc on its UI thread. A request names the
// process it is for, so that a port that another program has taken over answers nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.Utility.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;

        public string GetMessage()
        {
            return Marshal.PtrToStringUni(lpData, cbData / 2);
        }
    }
}

namespace NationalInstruments.TestStand.Utility
{
    using NationalInstruments.TestStand.Utility.Win32;

    public static class Win32Wrap
    {
        private const uint WAIT_OBJECT_0 = 0;
        private const uint WAIT_TIMEOUT = 0x102;

        private static readonly Dictionary<IntPtr, string> sMutexHandles = new Dictionary<IntPtr, string>();
        private static readonly Dictionary<string, FileStream> sOwnedMutexes = new Dictionary<string, FileStream>();
        private static int sNextHandle;

        public class FindFirstFileW_Wrapper : IDisposable
        {
            private IEnumerator<string> mFiles;

            /// <summary>
            /// Only files match here, and only the name and last write time are filled in.
            /// FindFirstFileW in Windows also returns subdirectories and fills in attributes and
            /// sizes.
            /// </summary>
            public bool FindFirstFileW_Long(string fileName, out TSUtils.Win32.WIN32_FIND_DATAW findData)
            {
                var directory = Path.GetDirectoryName(fileName);
                mFiles = Directory.Exists(directory)
                    ? Directory.EnumerateFiles(directory, Path.GetFileName(fileName)).GetEnumerator()
                    : Enumerable.Empty<string>().GetEnumerator();
                return FindNextFileW(out findData);
            }

            public bool FindNextFileW(out TSUtils.Win32.WIN32_FIND_DATAW findData)
            {
                findData = new TSUtils.Win32.WIN32_FIND_DATAW();
                if (mFiles == null || !mFiles.MoveNext())
                {
                    return false;
                }
                var fileTime = File.GetLastWriteTime(mFiles.Current).ToFileTime();
                findData.cFileName = Path.GetFileName(mFiles.Current);
                findData.ftLastWriteTime.dwHighDateTime = (int)(fileTime >> 32);
                findData.ftLastWriteTime.dwLowDateTime = (int)(fileTime & 0xFFFFFFFF);
                return true;
            }

            public void Dispose()
            {
                if (mFiles != null)
                {
                    mFiles.Dispose();
                }
            }
        }

        public static string GetLongPathNameW_Long(string path)
        {
            return Path.GetFullPath(path);
        }

        public static void SendSetShieldMessage(HandleRef hWnd, bool showShield)
        {
            // No elevation shield exists where the stand-in runs.
        }

        public static IntPtr FindWindow(string windowName)
        {
            // Only forms of programs that have entered ApplicationWrapper.Run on the same display
            // can be found. FindWindow in Windows finds any top-level window with that title.
            return WindowMessageReceiver.Find(windowName);
        }

        public static void SendStringMessage(HandleRef hWnd, uint msg, string message)
        {
            // This returns once each owner has queued the call, before the window has handled the
            // message. Windows' SendMessage with WM_COPYDATA waits for the window procedure to
            // return.
            WindowMessageReceiver.Send(hWnd.Handle, msg, message);
        }

        public static IntPtr CreateMutex(string name, bool initialOwner)
        {
            lock (sMutexHandles)
            {
                var handle = new IntPtr(++sNextHandle);
                sMutexHandles[handle] = Path.Combine(Path.GetTempPath(), name + ".lock");
                if (initialOwner)
                {
                    // If another process holds the lock, this blocks until it is released.
                    // Windows' CreateMutex returns the existing mutex at once without taking
                    // ownership. The stub sets no ERROR_ALREADY_EXISTS for the last error either.
                    WaitForSingleObject(handle, uint.MaxValue);
                }
                return handle;
            }
        }

        public static uint WaitForSingleObject(IntPtr handle, uint milliseconds)
        {
            string path;
            lock (sMutexHandles)
            {
                // An unknown handle answers WAIT_OBJECT_0 here, where Windows gives WAIT_FAILED.
                // Ownership is kept per process, not per thread, so a second thread of the owner
                // is not made to wait as it would be in Windows.
                if (!sMutexHandles.TryGetValue(handle, out path) || sOwnedMutexes.ContainsKey(path))
                {
                    return WAIT_OBJECT_0;
                }
            }
            var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds == uint.MaxValue ? int.MaxValue : milliseconds);
            while (true)
            {
                var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                try
                {
                    stream.Lock(0, 1);
                    lock (sMutexHandles)
                    {
                        sOwnedMutexes[path] = stream;
                    }
                    return WAIT_OBJECT_0;
                }
                catch (IOException)
                {
                    stream.Dispose();
                }
                if (DateTime.UtcNow > deadline)
                {
                    return WAIT_TIMEOUT;
                }
                Thread.Sleep(50);
            }
        }

        public static bool ReleaseMutex(IntPtr mutex)
        {
            lock (sMutexHandles)
            {
                string path;
                FileStream stream;
                if (!sMutexHandles.TryGetValue(mutex, out path) || !sOwnedMutexes.TryGetValue(path, out stream))
                {
                    return false;
                }
                // One call frees the lock however many waits succeeded, while a Windows mutex
                // needs one release for each wait of its owning thread.
                sOwnedMutexes.Remove(path);
                stream.Unlock(0, 1);
                stream.Dispose();
                return true;
            }
        }

        public static bool CloseHandle(IntPtr handle)
        {
            lock (sMutexHandles)
            {
                // Closing a handle here leaves its lock held until ReleaseMutex or the process
                // ends.
                return sMutexHandles.Remove(handle);
            }
        }
    }

    internal static class WindowMessageReceiver
    {
        // One folder a display: windows are found on the caller's own X display only.
        private static readonly string sDirectory = Path.Combine(Path.GetTempPath(), "TestStandStandIn.Windows",
            (Environment.GetEnvironmentVariable("DISPLAY") ?? "").Replace(':', '_'));
        private static TcpListener sListener;
        private static Form sMainForm;
        private static string sPortFile;

        #region Receiving side

        internal static void Start(Form mainForm)
        {
            sMainForm = mainForm;
            sListener = new TcpListener(IPAddress.Loopback, 0);
            sListener.Start();
            Directory.CreateDirectory(sDirectory);
            sPortFile = Path.Combine(sDirectory, System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            File.WriteAllText(sPortFile, ((IPEndPoint)sListener.LocalEndpoint).Port.ToString());
            new Thread(Listen) { IsBackground = true }.Start();
        }

        internal static void Stop()
        {
            File.Delete(sPortFile);
            sListener.Stop();
        }

        private static void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = sListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        var stream = client.GetStream();
                        var request = new StreamReader(stream).ReadLine().Split(' ');
                        var answer = request[0] != Path.GetFileName(sPortFile) ? 0
                            : request[1] == "FIND"
                            ? ((IntPtr)sMainForm.Invoke((Func<IntPtr>)(() => FindOwnWindow(FromBase64(request[2]))))).ToInt64()
                            : Deliver(new IntPtr(long.Parse(request[2])), uint.Parse(request[3]), FromBase64(request[4]));
                        var bytes = Encoding.ASCII.GetBytes(answer + "\n");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static long Deliver(IntPtr handle, uint msg, string text)
        {
            sMainForm.BeginInvoke((Action)(() =>
            {
                var control = Control.FromHandle(handle);
                if (control == null)
                {
                    return;
                }
                var data = Marshal.StringToHGlobalUni(text);
                var copyData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CopyDataStruct)));
                try
                {
                    Marshal.StructureToPtr(new CopyDataStruct { cbData = text.Length * 2, lpData = data }, copyData, false);
                    var arguments = new object[] { Message.Create(handle, (int)msg, IntPtr.Zero, copyData) };
                    typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, arguments);
                }
                finally
                {
                    Marshal.FreeHGlobal(copyData);
                    Marshal.FreeHGlobal(data);
                }
            }));
            return 1;
        }

        // A form's Handle is a child of the X window whose WM_NAME is the form's Text.
        private static IntPtr FindOwnWindow(string title)
        {
            var display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }
            try
            {
                var pending = new Stack<IntPtr>(new[] { XDefaultRootWindow(display) });
                while (pending.Count > 0)
                {
                    var window = pending.Pop();
                    var children = QueryChildren(display, window);
                    IntPtr namePointer;
                    if (XFetchName(display, window, out namePointer) != 0 && namePointer != IntPtr.Zero)
                    {
                        var name = Marshal.PtrToStringAnsi(namePointer);
                        XFree(namePointer);
                        var own = name == title ? children.FirstOrDefault(child => Control.FromHandle(child) != null) : IntPtr.Zero;
                        if (own != IntPtr.Zero)
                        {
                            return own;
                        }
                    }
                    foreach (var child in children)
                    {
                        pending.Push(child);
                    }
                }
                return IntPtr.Zero;
            }
            finally
            {
                XCloseDisplay(display);
            }
        }

        private static List<IntPtr> QueryChildren(IntPtr display, IntPtr window)
        {
            IntPtr root, parent, children;
            int count;
            var result = new List<IntPtr>();
            if (XQueryTree(display, window, out root, out parent, out children, out count) != 0 && children != IntPtr.Zero)
            {
                for (var i = 0; i < count; ++i)
                {
                    result.Add(Marshal.ReadIntPtr(children, i * IntPtr.Size));
                }
                XFree(children);
            }
            return result;
        }

        #endregion

        #region Sending side

        internal static IntPtr Find(string title)
        {
            foreach (var answer in AskAll("FIND " + ToBase64(title)))
            {
                if (answer != 0)
                {
                    return new IntPtr(answer);
                }
            }
            return IntPtr.Zero;
        }

        internal static void Send(IntPtr handle, uint msg, string text)
        {
            AskAll("SEND " + handle.ToInt64() + " " + msg + " " + ToBase64(text)).ToList();
        }

        private static IEnumerable<long> AskAll(string request)
        {
            if (!Directory.Exists(sDirectory))
            {
                yield break;
            }
            foreach (var portFile in Directory.GetFiles(sDirectory))
            {
                string answer = null;
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, int.Parse(File.ReadAllText(portFile)));
                        var stream = client.GetStream();
                        var bytes = Encoding.ASCII.GetBytes(Path.GetFileName(portFile) + " " + request + "\n");
                        stream.Write(bytes, 0, bytes.Length);
                        answer = new StreamReader(stream).ReadLine();
                    }
                }
                catch (SocketException)
                {
                    // Nothing listens there any more: the program that wrote it has ended.
                    File.Delete(portFile);
                }
                catch (Exception)
                {
                }
                if (answer == "0" && System.Diagnostics.Process.GetProcesses().All(process => process.Id.ToString() != Path.GetFileName(portFile)))
                {
                    // Another program listens on the port of one that has ended.
                    File.Delete(portFile);
                }
                long value;
                if (answer != null && long.TryParse(answer, out value))
                {
                    yield return value;
                }
            }
        }

        private static string ToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static string FromBase64(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        #endregion

        #region X11

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr displayName);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

        [DllImport("libX11.so.6")]
        private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XFree(IntPtr data);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        #endregion
    }
}
