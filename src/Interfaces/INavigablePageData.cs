/*
 * Describes a navigable page: its type, optional payload, name and tag, parent page, and
 * data-update event.
 */
using System;
using System.ComponentModel;

namespace ElraBex.Interfaces;

public interface INavigablePageData
{
    Type Type { get; }
    string? Payload { get; }
    string? PageName { get; set; }
    INavigablePageData? Parent { get; }
    string? PageTag { get; }

    event PropertyChangedEventHandler? PageDataUpdated;
}
