/*
 * A serializable console entry that holds a localization key, optional substitution arguments and
 * a display type, which defaults to Regular.
 */
using System;
using UnityEngine;

#pragma warning disable 0649

[Serializable]
public class ConsoleMessage
{
    public string message;
    public string[] args;
    public ConsoleMessageType type;

    private ConsoleMessage() { }
    /// <summary>
    /// Leaves args null, so code that reads a message must handle one with no arguments.
    /// </summary>
    public ConsoleMessage(string messageKey)
    {
        message = messageKey;
        type = ConsoleMessageType.Regular;
    }
    public ConsoleMessage(string messageKey, string[] args, ConsoleMessageType type = ConsoleMessageType.Regular)
    {
        message = messageKey;
        this.args = args;
        this.type = type;
    }
}
