using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.SearchBar.Settings;

/// <summary>
/// One property of a settings object as a Value the search results edit in place.
/// </summary>
public class Setting<TTarget, TProperty> : ReactiveObject where TTarget : INotifyPropertyChanged
{
	private readonly TTarget _target;
	private readonly PropertyInfo _property;
	private TProperty _value;

	public Setting(TTarget target, Expression<Func<TTarget, TProperty>> selector)
	{
		_target = target;
		_property = (PropertyInfo)((MemberExpression)selector.Body).Member;
		_value = (TProperty)_property.GetValue(target)!;
		target.WhenAnyValue(selector).Subscribe(x => Value = x);
	}

	public TProperty Value
	{
		get => _value;
		set
		{
			this.RaiseAndSetIfChanged(ref _value, value);
			_property.SetValue(_target, value);
		}
	}
}
