using System;

namespace RawInputLibrary
{
    /// <summary>
    /// Adds no members, so a handler learns only that the event was raised.
    /// </summary>
    public class KeyboardArgs : EventArgs
    {
    }
}
