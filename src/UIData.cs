/*
 * Saved UI state: a two-dimensional grid of console messages.
 */
using System;

[Serializable]
public class UIData: IData
{
    public ConsoleMessage[,] consoleMessages;
}
