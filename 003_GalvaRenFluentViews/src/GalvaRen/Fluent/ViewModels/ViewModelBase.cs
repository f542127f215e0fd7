using System.Collections;
using System.ComponentModel;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels;

/// <summary>
/// The base of all view models; an error set on a property shows under the control bound to it.
/// </summary>
public class ViewModelBase : ReactiveObject, INotifyDataErrorInfo
{
	private readonly Dictionary<string, string> _errors = [];

	public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

	public bool HasErrors => _errors.Count > 0;

	public IEnumerable GetErrors(string? propertyName) =>
		propertyName is not null && _errors.TryGetValue(propertyName, out var error) ? new[] { error } : Array.Empty<string>();

	protected void SetError(string propertyName, string? error)
	{
		if (error is null ? _errors.Remove(propertyName) : _errors.TryAdd(propertyName, error) || _errors[propertyName] != error)
		{
			if (error is not null)
			{
				_errors[propertyName] = error;
			}

			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
		}
	}
}
