using System;
using GarbeMex;

/// <summary>What a list row asks its page to do with its item: play, remove, convert, transfer, open its folder.</summary>
public class ItemChangedEventArgs : EventArgs
{
    public ItemChangedEventArgs(OperationType operation)
    {
        Operation = operation;
    }

    /// <summary>
    /// Set only by the constructor, so handlers cannot change the requested operation.
    /// </summary>
    public OperationType Operation { get; private set; }
}
