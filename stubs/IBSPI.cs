// Stand-in for NORVORA's IBSPI library, which can't be had: the plug-in as the IBS program lists it.
using System;
using System.Drawing;

namespace IBSPI
{
    public interface IIBSPI
    {
        string Name { get; }
        Version AboutVersion { get; }
        DateTime AboutDate { get; }
        bool Enabled { get; }
        byte SortOrder { get; }
        Guid UID { get; }
        Image Logo { get; }
    }
}
