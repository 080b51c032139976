namespace Aldator.Modules.Abstractions;

/// <summary>
/// Marks a class whose instances a module keeps as state objects.
/// </summary>
public interface ISydavanStatefulObject
{
}
