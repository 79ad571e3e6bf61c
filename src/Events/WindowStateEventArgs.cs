/*
 * Event data telling handlers whether a window is about to show or hide.
 */
using System;

namespace ElraBex.Events;

public class WindowStateEventArgs(WindowStateEventArgs.Type changeType) : EventArgs
{
    public enum Type
    {
        WillShow,
        WillHide
    }

    public Type ChangeType { get; } = changeType;
}
