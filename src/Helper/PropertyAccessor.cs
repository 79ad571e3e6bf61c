using System;

namespace ElraBex.Helper;

/// <summary>
/// This class aims to only replace string property accessing through reflection to avoid bugs (i.e. refactor breakage not being caught as an error by compiler)
/// </summary>
/// <example> This is an example of how to use the PropertyAccessor class
/// <code>
/// public bool Hidden => Model.IsValueHidden(nameof(HasStatus));
/// 
/// protected override void Initialize()
/// {
/// Model.AddMonitor(new PropertyAccessor&lt;bool&gt;(x => HasStatus = x, () =&gt; HasStatus), () =&gt; HasStatus);
/// }
/// </code></example>
/// <typeparam name="T">The type of the property being monitored</typeparam>
public class PropertyAccessor<T>
{
    private readonly Action<T> _setter;
    private readonly Func<T> _getter;

    public PropertyAccessor(Action<T> setter, Func<T> getter)
    {
        _setter = setter;
        _getter = getter;
    }

    public void Set(T value)
    {
        _setter(value);
    }

    public T Get()
    {
        return _getter();
    }
}
