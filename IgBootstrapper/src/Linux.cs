using System;
using System.Runtime.InteropServices;

namespace IgBootstrapper
{
    /// <summary>
    /// P/Invoke wrappers for the Linux C library.
    /// </summary>
    internal class LinuxNative
    {
        [DllImport("libc", SetLastError = true)]
        static extern int chmod(string pathname, int mode);

        public static void MakeExecutable(string pathname)
        {
            const int Read = 0x4;    // read
            const int Write = 0x2;  // write
            const int Execute = 0x1;  // execute / search

            // Grant read, write, and execute to the owner user, but read and execute to the group and other users.
            int result = chmod(pathname, (Read | Write | Execute) << 6 | (Read | Execute) << 3 | Read | Execute);

            if (result != 0)
            {
                int lastError = Marshal.GetLastWin32Error();
                throw ChmodException.GenerateException(lastError, pathname);
            }
        }
    }

    /// <summary>
    /// An exception that may be thrown by the chmod() function.
    /// </summary>
    public class ChmodException : Exception
    {
        private readonly int _errorCode;
        private readonly string _path;

        /// <summary>
        /// Constructor for <see cref="ChmodException"/>.
        /// </summary>
        /// <param name="errno">The C error code that was returned by chmod().</param>
        /// <param name="path">The path to the file or directory whose permissions were to be changed.</param>
        /// <param name="message">The system-level error message.</param>
        public ChmodException(int errno, string path, string message)
            : base(message)
        {
            _errorCode = errno;
            _path = path;
        }

        /// <summary>
        /// Generates a <see cref="ChmodException"/> exception for the given C error code.
        /// </summary>
        /// <param name="errno">The value of Marshal.GetLastWin32Error() immediately after a chmod() call failed.</param>
        /// <param name="dir">The path of the file or directory that was passed to the failed chmod call.</param>
        /// <returns>A fully initialized exception object.</returns>
        public static ChmodException GenerateException(int errno, string dir)
        {
            // Refer to the chmod(2) manual for the meaning of each error code.
            // https://linux.die.net/man/2/chmod
            switch (errno)
            {
                case 0xD:
                    return new ChmodException(errno, dir, $"Error {errno}: Search permission is denied on a component of the path prefix.");

                case 0xE:
                    return new ChmodException(errno, dir, $"Error {errno}: Path points outside your accessible address space.");

                case 0x5:
                    return new ChmodException(errno, dir, $"Error {errno}: An I/O error occurred.");

                case 0x28:
                    return new ChmodException(errno, dir, $"Error {errno}: Too many symbolic links were encountered in resolving path.");

                case 0x24:
                    return new ChmodException(errno, dir, $"Error {errno}: Path is too long.");

                case 0x2:
                    return new ChmodException(errno, dir, $"Error {errno}: The file does not exist.");

                case 0xC:
                    return new ChmodException(errno, dir, $"Error {errno}: Insufficient kernel memory was available.");

                case 0x14:
                    return new ChmodException(errno, dir, $"Error {errno}: A component of the path prefix is not a directory.");

                case 0x1:
                    return new ChmodException(errno, dir, $"Error {errno}: The effective UID does not match the owner of the file, and the process is not privileged (Linux: it does not have the CAP_FOWNER capability).");

                case 0x1E:
                    return new ChmodException(errno, dir, $"Error {errno}: The named file resides on a read-only filesystem.");

                default:
                    return new ChmodException(errno, dir, $"Error {errno}: Unexpected error.");
            }
        }
    }
}
