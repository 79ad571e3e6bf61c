/*
 * Contract for objects exposing a read-only display name string.
 */
namespace ElraBex.Interfaces;

public interface IProvideDisplayName
{
    string DisplayName { get; }
}
