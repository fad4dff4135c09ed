/*
 * Pairs a double with a TimeSpan in a plain mutable struct.
 */
using System;
using System.Windows;

public struct TimedValue
{
    public TimeSpan Time;
    public double Value;
}
