/*
 * Holds five 64-bit numbers describing a board: type, category, function, sub function and subnet.
 */
using System;

namespace Customizer.Models.Drivers;

public class RalsanixDriverDefinition
{
    public Int64 BoardType { get; set; }
    public Int64 BoardCategory { get; set; }
    public Int64 BoardFunction { get; set; }
    public Int64 BoardSubFunction { get; set; }
    public Int64 BoardSubnet { get; set; }
}
