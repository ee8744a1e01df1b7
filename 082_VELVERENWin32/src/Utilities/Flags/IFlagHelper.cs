/*
 * Named flags that can be set, cleared and tested. GetFlag also returns a creation time through an
 * out DateTimeOffset.
 */
using System;

namespace VELVEREN.Win32.Utilities.Flags
{
    public interface IFlagHelper
    {
        bool ClearFlag(string name);

        bool GetFlag(string name, out DateTimeOffset createdTime);

        bool HasFlag(string name);

        bool SetFlag(string name, bool updateTime = true);
    }
}
