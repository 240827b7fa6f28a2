/*
 * Contract for an item that carries a settable integer index.
 */
using System;

namespace FarmManagement.MauiExtensions;

public interface IIndexable
{
    int Index { get; set; }
}
