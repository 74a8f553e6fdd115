/*
 * Defines packet delivery flags and a two-step parser state for a size, then a body.
 */
using System;
using Lidgren.Network;
using CyroZa;

namespace JALNEDOR.Unity
{
    [Flags]
    public enum PacketFlags
    {
        Unknown = 0,
        Unreliable = (1 << 0),
        UnreliableSequenced = (1 << 1),
        /// <summary>
        /// Flags overlap: this value contains bit 1, so HasFlag(UnreliableSequenced) is true for
        /// it.
        /// </summary>
        ReliableUnordered = (1 << 1) | (1 << 5),
        ReliableSequenced = (1 << 0) | (1 << 1) | (1 << 5),
        ReliableOrdered = (1 << 0) | (1 << 1) | (1 << 6),
    }

    enum ParserState
    {
        PacketSize,
        PacketBody
    }

}
