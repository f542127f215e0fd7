using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

public class CoordinatorConnectionStringBehavior : Behavior<Window>
{
}
