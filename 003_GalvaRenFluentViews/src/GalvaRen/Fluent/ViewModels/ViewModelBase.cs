using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels;

public class ViewModelBase : ReactiveObject
{
}
