/*
 * Acts as the routing screen: it holds the navigation state and registers itself as the IScreen
 * under a given contract in a Splat resolver. When no resolver or RoutingState is passed,
 * construction falls back to the global mutable locator and a new RoutingState. Shared services
 * are registered before the screen itself, unless a static flag says they already are.
 * RemoveRegistration removes that contract's registration, empties the navigation stack and drops
 * the router, so Router is null afterwards.
 */
using System.Linq;
using System.Net.Http;
using System.Reactive.Concurrency;
using Customizer.ViewModels;
using ReactiveUI;
using Serilog;
using Splat;
using Splat.Serilog;
using System.Net.Http.Headers;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using Customizer.Views;
using Avalonia.Platform;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using Splat.ModeDetection;
using Avalonia;

namespace Customizer.Services;

public class ViewLocatorService : ReactiveObject, IScreen
{
    public RoutingState Router { get; private set; }

    public ViewLocatorService(string contract,
                              IMutableDependencyResolver dependencyResolver = null,
                              RoutingState routingState = null)
    {
        // RoutingState is ReactiveUI class which maintains ViewModel back stack and
        // is responsible for navigating the user from one VM to another.
        Router = routingState ?? new RoutingState();

        if (dependencyResolver == null)
            dependencyResolver = Locator.CurrentMutable;

        RegisterParts(dependencyResolver, contract);
    }

    private void RegisterParts(IMutableDependencyResolver dependencyResolver, string contract)
    {
        // Service registration is skipped when ServiceRegistrations already reports it done, so
        // later screens only add their own contract.
        if (!ServiceRegistrations.Registered)
            ServiceRegistrations.Register(dependencyResolver);

        // This is a service location registration mechanism for ReactiveUI and Splat
        dependencyResolver.RegisterConstant(this, typeof(IScreen), contract);
    }

    public void RemoveRegistration(string contract, IMutableDependencyResolver dependencyResolver = null)
    {
        if (dependencyResolver == null)
            dependencyResolver = Locator.CurrentMutable;

        // Pass the resolver that was used at construction; the default is the global locator.
        dependencyResolver.UnregisterCurrent(typeof(IScreen), contract);
        Router.NavigationStack.Clear();
        // Any code that uses Router after this call gets null.
        Router = null!;
    }
}
